/*
 * Requests a page of mail using the integer pageNum and pageSize fields.
 */
using UnityEngine;

public class SendGetMailRequest : BaseRequest
{
    public int pageNum;
    public int pageSize;
    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();
        form.AddField("pageNum", pageNum);
        form.AddField("pageSize", pageSize);
        return form;
    }

}
