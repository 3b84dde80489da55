/*
 * Builds a form holding only the agent_code value under that key.
 */
using UnityEngine;

public class SCardXORequest : BaseRequest
{
    public string agent_code;

    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();
        form.AddField("agent_code", agent_code);
        return form;
    }
}
