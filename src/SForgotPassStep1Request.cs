/*
 * First reset step: posts the user name and phone number under matching keys.
 */
using UnityEngine;

public class SForgotPassStep1Request : BaseRequest
{
    public string UserName;
    public string PhoneNumber;
    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();
        form.AddField("UserName", UserName);
        form.AddField("PhoneNumber", PhoneNumber);
        return form;
    }
}
