/*
 * Sends the room bet as an integer and the line selection as a string.
 */
using UnityEngine;

public class SDiamonRequest : BaseRequest
{
    public int roomBet;
    public string line;

    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();
        form.AddField("roomBet", roomBet);
        form.AddField("line", line);
        return form;
    }
}
