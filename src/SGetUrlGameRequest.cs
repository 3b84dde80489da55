/*
 * Posts the game id and category id as integers to identify one game.
 */
using UnityEngine;

public class SGetUrlGameRequest : BaseRequest
{
    public int gameId;
    public int cateId;
    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();
        form.AddField("gameId", gameId);
        form.AddField("cateId", cateId);
        return form;
    }
}
