/*
 * Sends the purchase receipt data string under receiptData.
 */
using System;
using UnityEngine;

public class WSIAPRequest : BaseRequest
{
    public String receiptData;

    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();
        form.AddField("receiptData", receiptData);
        return form;
    }
}
