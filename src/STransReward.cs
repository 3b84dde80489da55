/*
 * Sends an integer ProductId together with an Otp string under matching keys.
 */
using UnityEngine;

public class STransReward : BaseRequest
{
    public int ProductId;
    public string Otp;
    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();
        form.AddField("ProductId", ProductId);
        form.AddField("Otp", Otp);
        return form;
    }
}
