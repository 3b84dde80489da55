/*
 * Encodes the avatar texture as JPEG, then Base64, and posts it under base64.
 */
using System;
using UnityEngine;

public class SChangeAvt : BaseRequest
{
    public Texture2D avatar;
    public override WWWForm GetWWWForm()
    {

        var form = new WWWForm();
        form.AddField("base64", Convert.ToBase64String(avatar.EncodeToJPG()));
        return form;
    }

}
