/*
 * Requests a game's history between two dates; fromDate and toDate pass through as strings in the
 * caller's format.
 */
using UnityEngine;

public class SGetHistoryDetailRequest : BaseRequest
{
    public int gameId;
    public string fromDate;
    public string toDate;
    public override WWWForm GetWWWForm()
    {

        var form = new WWWForm();
        form.AddField("gameId", gameId);
        form.AddField("fromDate", fromDate);
        form.AddField("toDate", toDate);
        return form;

    }
}
