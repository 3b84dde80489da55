/*
 * Builds a form with only the integer roomBet.
 */
using UnityEngine;

public class SMiniPokerRequest : BaseRequest
{
    public int roomBet;

    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();
        form.AddField("roomBet", roomBet);
        return form;
    }
}
