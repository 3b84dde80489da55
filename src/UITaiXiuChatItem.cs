/*
 * Draws one chat message, showing a VIP icon only for a vip level above zero and passing that
 * level to GetContent for the text.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITaiXiuChatItem : MonoBehaviour
{
    public Image imgVip;
    public Text txtContent;

    public void Load(ESTaiXiuWebChatItem item)
    {
        int vip = item.GetVip();
        if (vip > 0)
        {
            this.imgVip.gameObject.SetActive(true);
            this.imgVip.sprite = SpriteController.Instance.GetSpriteVipChatIcon(vip);
        }
        else
        {
            this.imgVip.gameObject.SetActive(false);
        }
        this.txtContent.text = item.GetContent(vip);
    }
}
