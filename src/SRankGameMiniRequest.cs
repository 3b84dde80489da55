/*
 * Builds a form with only the integer gameid for a ranking.
 */
using UnityEngine;

public class SRankGameMiniRequest : BaseRequest
{
    public int gameid;

    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();
        form.AddField("gameid", gameid);
        return form;
    }
}
