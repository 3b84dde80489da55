/*
 * Builds a form with only the integer gameid for top jackpots.
 */
using UnityEngine;


public class WSTopJackpotRequest : BaseRequest
{
    public int gameid;

    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();
        form.AddField("gameid", gameid);
        return form;
    }
}
