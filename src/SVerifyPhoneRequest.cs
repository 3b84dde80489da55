/*
 * Builds a form carrying only the phone number under phoneNumber.
 */
using UnityEngine;

public class SVerifyPhoneRequest : BaseRequest
{
    public string phoneNumber;

    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();
        form.AddField("phoneNumber", phoneNumber);
        return form;
    }
}
