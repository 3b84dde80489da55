/*
 * Sends bankId as a string, unlike other forms here that post bank ids as integers.
 */
using UnityEngine;
using System;

public class WSGetBankReceiverRequest : BaseRequest
{


    public String bankId;

    public override WWWForm GetWWWForm()
    {

        var form = new WWWForm();
        form.AddField("bankId", bankId);
        return form;

    }
}
