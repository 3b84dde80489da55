/*
 * Posts the client version and platform strings unchanged for a version check.
 */
using System;
using UnityEngine;

public class SCheckDataVersionRequest : BaseRequest
{
    public String version;
    public String platform;

    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();
        form.AddField("version", version);
        form.AddField("platform", platform);
        return form;
    }
}
