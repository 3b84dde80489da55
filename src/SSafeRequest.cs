/*
 * Sends SafeAmount and an OTP with TypeSafe fixed at 1; SSafeMoneyRequest sends the same amount
 * key with 0.
 */
using UnityEngine;
using System;

public class SSafeRequest : BaseRequest
{
    public String SafeAmount;
    public String Otp;

    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();
        form.AddField("SafeAmount", SafeAmount);
        form.AddField("Otp", Otp);
        form.AddField("TypeSafe", 1);
        return form;
    }
}
