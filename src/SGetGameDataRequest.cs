/*
 * Builds a form with one integer id field.
 */
using UnityEngine;

public class SGetGameDataRequest : BaseRequest
{
    public int id;

    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();
        form.AddField("id", id);
        return form;
    }
}
