/*
 * Posts the new user name, password and confirmation unchanged; the key Username keeps this
 * field's lowercase n.
 */
using UnityEngine;
using System;

public class SSignUpRequest : BaseRequest
{
    public String Username;
    public String Password;
    public String ConfirmPassword;

    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();
        form.AddField("Username", Username);
        form.AddField("Password", Password);
        form.AddField("ConfirmPassword", ConfirmPassword);
        return form;
    }
}
