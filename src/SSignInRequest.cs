/*
 * Posts the user name, password and captcha unchanged, under keys matching the field names.
 */
using UnityEngine;
using System;

public class SSignInRequest : BaseRequest
{

    public String UserName;
    public String Password;
    public String Captcha;

    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();
        form.AddField("UserName", UserName);
        form.AddField("Password", Password);
        form.AddField("Captcha", Captcha);
        return form;
    }
}
