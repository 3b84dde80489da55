/*
 * Requests one page of slot log entries for a game: gameId, page number and page size as integers.
 */
using UnityEngine;

public class WSLogSlotRequest : BaseRequest
{
    public int gameId;
    public int pageNum;
    public int pageSize;

    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();
        form.AddField("gameId", gameId);
        form.AddField("pageNum", pageNum);
        form.AddField("pageSize", pageSize);
        return form;
    }
}
