/*
 * Builds a form carrying only the email address under email.
 */
using UnityEngine;
using System;

public class SEmailRequest : BaseRequest
{
    public String email;
    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();
        form.AddField("email", email);
        return form;
    }
}
