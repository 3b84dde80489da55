/*
 * Second reset step: posts the new password, its confirmation, the OTP and the user id, all as
 * strings passed unchanged.
 */
using UnityEngine;

public class SForgotPassStep2Request : BaseRequest
{
    public string NewPassword;
    public string ConfirmPassword;
    public string Otp;
    public string UserId;

    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();
        form.AddField("NewPassword", NewPassword);
        form.AddField("ConfirmPassword", ConfirmPassword);
        form.AddField("Otp", Otp);
        form.AddField("UserId", UserId);

        return form;
    }
}
