/*
 * Formats both bets with F0, which drops the decimals by rounding, e.g. 1500.6 is sent as "1501".
 */
using UnityEngine;

public class WSBetTaiXiuRequest : BaseRequest
{
    public double o;
    public double u;


    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();
        form.AddField("o", o.ToString("F0"));
        form.AddField("u", u.ToString("F0"));
        return form;
    }
}
