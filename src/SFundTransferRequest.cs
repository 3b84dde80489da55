/*
 * Moves an amount between two wallets: the wallet IDs go as integers, while the amount goes as a
 * string, keeping whatever formatting the caller gave it.
 */
using UnityEngine;

public class SFundTransferRequest : BaseRequest
{
    public int TransactionTransferFromWalletID;
    public int TransactionTransferToWalletID;
    public string TransactionTransferAmount;

    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();
        form.AddField("TransactionTransferFromWalletID", TransactionTransferFromWalletID);
        form.AddField("TransactionTransferToWalletID", TransactionTransferToWalletID);
        form.AddField("TransactionTransferAmount", TransactionTransferAmount);
        return form;
    }
}
