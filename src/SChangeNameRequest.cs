/*
 * Builds a form with the requested display name under the displayName key.
 */
using UnityEngine;

public class SChangeNameRequest : BaseRequest
{
    public string displayName;

    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();
        form.AddField("displayName", displayName);
        return form;
    }

}
