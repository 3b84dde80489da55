/*
 * Builds a form carrying only the otp code under otp.
 */
using UnityEngine;

public class SSecurityLoginRequest : BaseRequest
{
    public string otp;

    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();
        form.AddField("otp", otp);
        return form;
    }
}
