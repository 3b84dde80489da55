/*
 * Posts the device ID string and the integer pId for guest play.
 */
using UnityEngine;
using System;

public class SGuestPlayRequest : BaseRequest
{
    public String deviceID;
    public int pId;

    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();
        form.AddField("deviceID", deviceID);
        form.AddField("pId", pId);
        return form;
    }
}
