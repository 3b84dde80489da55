/*
 * Mailbox layer. Init loads mail entries into a looping scroll list. LoadDetail, called from a
 * row, hides the list and shows one mail body converted from HTML, with a back button. The
 * lifecycle overrides only call their base versions.
 */
using UnityEngine;
using UnityEngine.UI;

public class LMail : UILayer
{
    public LoopVerticalScrollRect scroll;

    public GameObject btBack;
    public GameObject btBackAll;

    public GameObject scrollDetail;
    public GameObject iconMail;

    public Text detail;

    public override void StartLayer()
    {
        base.StartLayer();
    }

    public override void ShowLayer()
    {
        base.ShowLayer();
    }

    public override void ReloadLayer()
    {
        base.ReloadLayer();
    }

    public override void EnableLayer()
    {
        base.EnableLayer();
    }

    public override void DisableLayer()
    {
        base.DisableLayer();
    }

    public override void HideLayer()
    {
        base.HideLayer();
    }


    public void Init(MMailData mData)
    {
        scroll.Load(mData.Entities);
        // UILMail hides btBackAll again when a mail detail is opened.
        btBackAll.SetActive(true);
        iconMail.SetActive(true);
    }

    public void LoadDetail(string data)
    {
        scroll.gameObject.SetActive(false);
        detail.text = Common.ConvertStringHTML(data);
        scrollDetail.gameObject.SetActive(true);
        btBack.SetActive(true);
        iconMail.SetActive(false);
    }

}
