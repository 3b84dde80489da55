/*
 * Builds a form with the room bet and the bet amount as integers.
 */
using UnityEngine;

public class SDaoMoRequest : BaseRequest
{
    public int roomBet;
    public int bet;

    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();
        form.AddField("roomBet", roomBet);
        form.AddField("bet", bet);
        return form;
    }
}
