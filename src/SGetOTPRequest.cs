/*
 * Builds a form with two integers, the OTP type and an amount.
 */
using UnityEngine;
using System;

public class SGetOTPRequest : BaseRequest
{
    public int Type;
    public int Amount;

    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();
        form.AddField("Type ", Type);
        form.AddField("Amount", Amount);
        return form;
    }
}
