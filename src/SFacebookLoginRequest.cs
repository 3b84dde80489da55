/*
 * Sends the access token under the key Token in the form.
 */
using UnityEngine;

public class SFacebookLoginRequest : BaseRequest
{
    public string access_token;

    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();
        form.AddField("Token", access_token);
        return form;
    }
}
