/*
 * Sends the security OTP with the phone number to set, under the keys securityOtp and
 * securityPhoneNumber.
 */
using System;
using UnityEngine;

public class SUpdatePhoneRequest : BaseRequest
{
    public String securityOtp;
    public String securityPhoneNumber;

    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();
        form.AddField("securityOtp", securityOtp);
        form.AddField("securityPhoneNumber", securityPhoneNumber);
        return form;
    }
}
