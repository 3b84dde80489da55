/*
 * Builds a form with the integer gameId whose history is wanted.
 */
using UnityEngine;

public class SGetHistoryRequest : BaseRequest
{
    public int gameId;
    public override WWWForm GetWWWForm()
    {

        var form = new WWWForm();
        form.AddField("gameId", gameId);
        return form;

    }
}
