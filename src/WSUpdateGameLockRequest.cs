/*
 * Serializes the whole lock list to one JSON string with LitJson and sends it with the
 * OtpsecurityGame value.
 */
using UnityEngine;
using System;
using LitJson;
using System.Collections.Generic;

public class WSUpdateGameLockRequest : BaseRequest
{
    public List<WSGetListGameLockResponseItem> LstLockGame;
    public String OtpsecurityGame;

    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();

        form.AddField("LstLockGame", JsonMapper.ToJson(LstLockGame));
        form.AddField("OtpsecurityGame", OtpsecurityGame);

        return form;
    }
}
