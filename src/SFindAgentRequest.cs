/*
 * Builds a form with the agent name to search under agentName.
 */
using System;
using UnityEngine;

public class SFindAgentRequest : BaseRequest
{
    public String agentName;

    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();
        form.AddField("agentName", agentName);
        return form;
    }
}
