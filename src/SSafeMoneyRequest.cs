/*
 * Sends SafeAmount with TypeSafe fixed at 0, unlike SSafeRequest, which uses 1.
 */
using UnityEngine;

public class SSafeMoneyRequest : BaseRequest
{
    public string SafeAmount;

    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();
        form.AddField("SafeAmount", SafeAmount);
        form.AddField("TypeSafe", 0);
        return form;
    }
}
