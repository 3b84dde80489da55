/*
 * Builds a paging form with page number and page size as integers.
 */
using UnityEngine;

public class SPageRequest : BaseRequest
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
