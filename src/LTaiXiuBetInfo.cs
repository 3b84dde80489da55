/*
 * Shows the player's Tai Xiu bet history ten rows per page. Init takes a first page already
 * fetched, builds the pager from totalCount and fills the rows. Picking a page sends a request,
 * and the reply replaces the history and rebuilds all rows from the object pool. Replies are
 * received from StartLayer until HideLayer.
 */
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LTaiXiuBetInfo : UILayer
{
    [Header("--------------------------------------------------")]
    [Space(40f)]
    public XOPageController xoPageController;

    public XOObjectPoolManager xoUserPoolManager;
    public GameObject gContent;
    private ESTaiXiuWebMyHistory history;

    public override void StartLayer()
    {
        base.StartLayer();
        // The handler is added only here and removed in HideLayer; ShowLayer does not add it
        // again.
        WebServiceController.Instance.OnWebServiceResponse += this.OnWebServiceResponse;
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
        WebServiceController.Instance.OnWebServiceResponse -= this.OnWebServiceResponse;
    }

    public void OnSelectPage(int page)
    {
        UILayerController.Instance.ShowLoading();
        // Page size 10 matches the division by 10 that sizes the pager in Init.
        SendRequest.SendHistoryMiniGame(page, Common.ConvertIdGame(ESGameCode.TaiXiu), 10, WebServiceCode.Code.GetTaiXiuMyHistory);
    }

    private void OnWebServiceResponse(WebServiceCode.Code code, WebServiceStatus.Status status, string data, string baseData)
    {
        if (code == WebServiceCode.Code.GetTaiXiuMyHistory)
        {
            // Loading is hidden for every reply to this code, failed or not; only an OK reply
            // replaces the rows.
            UILayerController.Instance.HideLoading();
            if (status == WebServiceStatus.Status.OK)
            {
                this.history = JsonUtility.FromJson<ESTaiXiuWebMyHistory>(data);
                LoadHistory();
            }
        }
    }

    public void Init(ESTaiXiuWebMyHistory history)
    {
        this.history = history;
        // Rounds up: a totalCount of 25 gives 3 pages, and 0 gives 0.
        this.xoPageController.InitPage(Mathf.CeilToInt(this.history.totalCount / 10f), OnSelectPage);
        LoadHistory();
    }

    private void LoadHistory()
    {
        // Returns every pooled row first so rows from the previous page do not stay under
        // gContent.
        this.xoUserPoolManager.GiveBackAll();
        for (int i = 0; i < this.history.list.Count; i++)
        {
            UILTaiXiuBetInfoItem item = this.xoUserPoolManager.BorrowObject<UILTaiXiuBetInfoItem>();
            // The index passed is the row's position within the current page.
            item.Load(this.history.list[i], i);
            item.transform.SetParent(this.gContent.transform);
            item.gameObject.SetActive(true);
        }
    }
}
