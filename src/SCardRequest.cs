/*
 * Packs a mobile card's telco, serial code and PIN into a form, each under a key matching its
 * field name.
 */
using UnityEngine;
using System;

public class SCardRequest : BaseRequest
{
    public String MobileCardTelco;
    public String MobileCardSeriCode;
    public String MobileCardPinCode;
    
    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();
        form.AddField("MobileCardTelco", MobileCardTelco);
        form.AddField("MobileCardSeriCode", MobileCardSeriCode);
        form.AddField("MobileCardPinCode", MobileCardPinCode);
        return form;
    }

}
