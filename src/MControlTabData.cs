/*
 * Boolean tab and feature switches, with separate Android flags, plus the SMS content text.
 */
using System;

[Serializable]
public class MControlTabData
{
    public bool card_tab;
    public bool payment_tab;
    public bool sms_tab;
    public String sms_content;

    public bool reward;

    public bool apple_tab;
    public bool inapp_tab;

    public bool sms_android_tab;
    public bool card_android_tab;
    public bool payment_android_tab;
    public bool reward_android;
}
