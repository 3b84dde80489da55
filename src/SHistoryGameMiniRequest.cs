/*
 * Requests one page of a game's history: page number, game id and rows per page, all integers.
 */
using UnityEngine;

public class SHistoryGameMiniRequest : BaseRequest
{
    public int page;
    public int gameid;
    public int number_row;

    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();
        form.AddField("page", page);
        form.AddField("gameid", gameid);
        form.AddField("number_row", number_row);
        return form;
    }
}
