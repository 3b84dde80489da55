/*
 * Like the agent transfer, but it also sends EffectedUserID alongside EffectedUserName; all five
 * values are strings passed unchanged.
 */
using System;
using UnityEngine;

public class STransferGoToUserRequest : BaseRequest
{
    public String EffectedUserID;
    public String Amount;
    public String Otp;
    public String EffectedUserName;

    public String Note;
    

    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();
        form.AddField("EffectedUserID", EffectedUserID);
        form.AddField("EffectedUserName", EffectedUserName);
        form.AddField("Amount", Amount);
        form.AddField("Otp", Otp);
        form.AddField("Note", Note);
        return form;
    }
}
