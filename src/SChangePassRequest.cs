/*
 * Copies the old, new and confirmation passwords and the OTP into the form exactly as given.
 */
using UnityEngine;

public class SChangePassRequest : BaseRequest
{
    public string OldPassword;
    public string NewPassword;
    public string ConfirmPassword;
    public string Otp;

    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();
        form.AddField("OldPassword", OldPassword);
        form.AddField("NewPassword", NewPassword);
        form.AddField("ConfirmPassword", ConfirmPassword);
        form.AddField("Otp", Otp);
        return form;
    }
}
