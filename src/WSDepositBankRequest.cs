/*
 * Posts deposit details: a note, the bank account name and number, and the bank as both an integer
 * BankId and a BankName string.
 */
using UnityEngine;

public class WSDepositBankRequest : BaseRequest
{
    public string Note;
    public string BankAccountName;
    public string BankAccountNumber;
    public int BankId;
    public string BankName;

    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();
        form.AddField("Note", Note);
        form.AddField("BankAccountName", BankAccountName);
        form.AddField("BankAccountNumber", BankAccountNumber);
        form.AddField("BankId", BankId);
        form.AddField("BankName", BankName);

        return form;
    }
}
