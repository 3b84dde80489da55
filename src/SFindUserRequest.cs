/*
 * Builds a form with the user name to look up under userName.
 */
using System;
using UnityEngine;

public class SFindUserRequest : BaseRequest
{
    public String userName;

    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();
        form.AddField("userName", userName);
        return form;
    }
}
