/*
 * Posts a bank withdrawal: account number and name, the integer bank ID, the amount and an OTP
 * under the key StrOTP.
 */
using UnityEngine;
using System;

public class WSWithdrawalBankRequest : BaseRequest
{
    public String TransactionWithdrawalAccountNumber;
    public String TransactionWithdrawalAccountName;
    public int TransactionWithdrawalBankID;
    /// <summary>
    /// The amount is a string, so it reaches the form exactly as the caller formatted it.
    /// </summary>
    public String TransactionWithdrawalAmount;
    public String StrOTP;

    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();
        form.AddField("TransactionWithdrawalAccountNumber", TransactionWithdrawalAccountNumber);
        form.AddField("TransactionWithdrawalAccountName", TransactionWithdrawalAccountName);
        form.AddField("TransactionWithdrawalBankID", TransactionWithdrawalBankID);
        form.AddField("TransactionWithdrawalAmount", TransactionWithdrawalAmount);
        form.AddField("StrOTP", StrOTP);
        return form;
    }
}
