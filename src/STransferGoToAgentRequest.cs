/*
 * Posts EffectedUserName, Amount, Otp and Note, all strings passed unchanged, so Amount keeps
 * whatever formatting the caller gave it.
 */
using System;
using UnityEngine;

public class STransferGoToAgentRequest : BaseRequest
{
    public String EffectedUserName;
    public String Amount;
    public String Otp;
    public String Note;

    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();
        form.AddField("EffectedUserName", EffectedUserName);
        form.AddField("Amount", Amount);
        form.AddField("Otp", Otp);
        form.AddField("Note", Note);
        return form;
    }
}
