/*
 * Sends a gift code serial under the goldcode_seri key.
 */
using UnityEngine;

public class SGiftCodeRequest : BaseRequest
{
    public string goldcode_seri;

    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();
        form.AddField("goldcode_seri", goldcode_seri);
        return form;
    }
}
