/*
 * Sends the integer NotificationId of the mail being read.
 */
using UnityEngine;

public class SReadMailRequest : BaseRequest
{
    public int NotificationId;

    public override WWWForm GetWWWForm()
    {
        var form = new WWWForm();
        form.AddField("NotificationId", NotificationId);
        return form;
    }
}
