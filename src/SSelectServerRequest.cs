/*
 * Sends token and server_id, both strings, under keys matching the field names.
 */
using System;
using UnityEngine;

public class SSelectServerRequest : BaseRequest
{
    public String token;
    public String server_id;

    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();
        form.AddField("token", token);
        form.AddField("server_id", server_id);
        return form;
    }
}
