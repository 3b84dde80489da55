/*
 * Builds a form carrying only the client platform string.
 */
using UnityEngine;
using System;

public class SGetUserInfoRequest : BaseRequest
{
    public String platform;

    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();

        form.AddField("platform", platform);
        return form;
    }
}
