/*
 * Sends only the pid returned by Common.GetPIDGame.
 */
using UnityEngine;

public class SGetPing : BaseRequest
{
    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();
        form.AddField("pid", Common.GetPIDGame());
        return form;
    }
}
