/*
 * Posts user id, token, version and platform; the token field goes under the key accessToken, so
 * field and key names differ.
 */
using UnityEngine;
using System;

public class SSignInVGGRequest : BaseRequest
{

    public String userId;
    public String token;
    public String version;
    public String platform;

    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();
        form.AddField("userId", userId);
        form.AddField("accessToken", token);
        form.AddField("version", version);
        form.AddField("platform", platform);
        return form;
    }
}
