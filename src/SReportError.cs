/*
 * Packs gameId, id_van, APP_BUILD_INDEX and the data text, plus imgData encoded as JPEG then
 * Base64; a null imgData throws before the form is returned.
 */
using System;
using UnityEngine;

public class SReportError : BaseRequest
{
    public int gameId;
    public string id_van;
    public Texture2D imgData;
    public int APP_BUILD_INDEX;
    public string data;
    public override WWWForm GetWWWForm()
    {

        var form = new WWWForm();
        form.AddField("gameId", gameId);
        form.AddField("id_van", id_van);
        form.AddField("imgData", Convert.ToBase64String(imgData.EncodeToJPG()));
        form.AddField("APP_BUILD_INDEX", APP_BUILD_INDEX);
        form.AddField("data", data);
        return form;
    }
}
