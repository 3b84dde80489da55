/*
 * Sends a user id and code; userId goes under the lowercase key userid.
 */
using UnityEngine;


public class SLoginOTPRequest : BaseRequest
{

    public string userId;
    public string code;

    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();
        form.AddField("userid", userId);
        form.AddField("code", code);
        return form;
    }
}
