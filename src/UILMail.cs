/*
 * One row of the mail list. Load takes an MMailItem passed as an object, fills title and body, and
 * fades read mail to 0.4 alpha. Tapping the row marks unread mail as read, both locally and on the
 * server, and then opens its body in LMail.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILMail : MonoBehaviour {
    public Color colorReaded;
    public Text txtContent;
    public Text txtTitle;

    private MMailItem mData;
    private int idx;
	public void Load(object obj)
    {


        mData = (MMailItem)obj;

        txtContent.color = new Color(txtContent.color.r, txtContent.color.g, txtContent.color.b, mData.ReadStatus ? 0.4f : 1);
        txtTitle.color = new Color(txtTitle.color.r, txtTitle.color.g, txtTitle.color.b, mData.ReadStatus ? 0.4f : 1);

        txtContent.text = mData.Body;
        txtTitle.text = mData.GetTitle();
    }

    public void ButtonViewInfoClickListener()
    {
        // Only unread mail lowers the user's new_mess count and sends the read request. ReadStatus
        // then turns true, so a second tap does neither.
        if (!mData.ReadStatus) {
        txtContent.color = new Color(txtContent.color.r, txtContent.color.g, txtContent.color.b, 0.4f);
        txtTitle.color = new Color(txtTitle.color.r, txtTitle.color.g, txtTitle.color.b, 0.4f);
        
        Database.Instance.UserInfo().new_mess--;
        mData.ReadStatus = true;
        SendRequest.SendReadMailRequest(mData.NotificationID);
        }


        LMail lMail = UILayerController.Instance.GetLayer<LMail>();
        lMail.LoadDetail(mData.Body);
        // Hides the close-all button while the detail is showing.
        lMail.btBackAll.SetActive(false);


    }

}
