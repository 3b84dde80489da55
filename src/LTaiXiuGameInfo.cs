/*
 * Shows the detail of one Tai Xiu session: its dice, point total, bet and refund totals, and a
 * paged list of player bets on each side. Init stores the session history list and the starting
 * session, then fills the header and the bet lists. The back, next and page actions each request a
 * session detail through SendRequest, and the answer comes back through OnWebServiceResponse,
 * which is subscribed only between ShowLayer and HideLayer. An answer for the session already
 * shown replaces only its bet lists; an answer for another session replaces the whole detail and
 * redraws the header.
 */
using UnityEngine;
using UnityEngine.UI;

public class LTaiXiuGameInfo : UILayer
{
	[Header("--------------------------------------------------")]
	[Space(40)]
	public UITaiXiuDice uiDice;

	public XOPageController xoPageController;

	[Space(10)]
	public Text txtPhien;
	public Text txtPoint;
	public Text txtTotalHoanTai;
	public Text txtTotalDatTai;
	public Text txtTotalHoanXiu;
	public Text txtTotalDatXiu;

	[Space(10)]
	public GameObject[] gWinTicks;
	public GameObject gBackPhien;
	public GameObject gNextPhien;
    public GameObject gUserTaiContent;
    public GameObject gUserXiuContent;

    [Space(10)]
    public XOObjectPoolManager xoUserItemPoolManager;

    /// <summary>
    /// The session being shown; its sess_code tells a page change of this session apart from a
    /// switch to another session.
    /// </summary>
    private ESTaiXiuWebDetail taiXiuDetail;
    private ESTaiXiu esTaiXiu;
    /// <summary>
    /// Position of the shown session in esTaiXiu.histories, or -1 when it is not there; it is
    /// looked up again before each use.
    /// </summary>
    private int indexHistory;

	public override void StartLayer()
	{
		base.StartLayer();
	}

	public override void ShowLayer()
	{
		base.ShowLayer();
		WebServiceController.Instance.OnWebServiceResponse += OnWebServiceResponse;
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
		WebServiceController.Instance.OnWebServiceResponse -= OnWebServiceResponse;
	}

    public void ButtonNextPhien()
    {
        // Next requests the entry at the lower index. If the shown session is not in the list, the
        // fallback of 1 makes it request histories[0].
        indexHistory = esTaiXiu.histories.FindIndex(a => { return a.id.Equals(taiXiuDetail.data.sess_code); });

        if (indexHistory < 0)
        {
            indexHistory = 1;
        }

        SendRequest.SendGetTaiXiuDetail(esTaiXiu.histories[indexHistory - 1].id, 1, 10);
    }

    public void ButtonBackPhien()
    {
        indexHistory = esTaiXiu.histories.FindIndex(a => { return a.id.Equals(taiXiuDetail.data.sess_code); });

        // The fallback of Count - 2 makes the request below target the last entry in the list.
        if (indexHistory < 0)
        {
            indexHistory = esTaiXiu.histories.Count - 2;
        }

        SendRequest.SendGetTaiXiuDetail(esTaiXiu.histories[indexHistory + 1].id, 1, 10);
    }

    /// <summary>
    /// Requests a page of the shown session at 10 bets per page, the same page size LoadPhienDetail
    /// uses to count pages.
    /// </summary>
    public void OnSelectPage(int page)
    {
        UILayerController.Instance.ShowLoading();
        SendRequest.SendGetTaiXiuDetail(taiXiuDetail.data.sess_code, page, 10);
    }

    void OnWebServiceResponse(WebServiceCode.Code code, WebServiceStatus.Status status, string data, string baseData)
	{
        switch (code)
        {
            case WebServiceCode.Code.GetTaiXiuDetail:
                {
                    // Loading is hidden before the status check, so it is cleared even when the
                    // request fails.
                    UILayerController.Instance.HideLoading();
                    if (status == WebServiceStatus.Status.OK) {
                        ESTaiXiuWebDetail detail =  JsonUtility.FromJson<ESTaiXiuWebDetail>(data);
                        // The same sess_code means a new page of the shown session, so only the
                        // tai and xiu bet lists are replaced and the header is left as it is.
                        if (detail.data.sess_code.Equals(taiXiuDetail.data.sess_code))
                        {
                            taiXiuDetail.data.tai = detail.data.tai;
                            taiXiuDetail.data.xiu = detail.data.xiu;
                            LoadUserDetail();
                        }
                        else
                        {
                            taiXiuDetail = detail;
                            LoadPhienDetail();
                            LoadUserDetail();
                        }
                    }
                    break;
            }
        }
	}

    public void Init(ESTaiXiu esTaiXiu, ESTaiXiuWebDetail detail)
    {
        this.esTaiXiu = esTaiXiu;
        this.taiXiuDetail = detail;
        LoadPhienDetail();
        LoadUserDetail();
    }

    void LoadPhienDetail()
    {
        int historiesCount = esTaiXiu.histories.Count;
        indexHistory = esTaiXiu.histories.FindIndex(a => { return a.id.Equals(taiXiuDetail.data.sess_code); });

        // With indexHistory at -1 and a non-empty list, Back is shown and Next is hidden; at index
        // 0 only Back can show, and at the last index only Next can.
        gBackPhien.SetActive(indexHistory < historiesCount - 1);
        gNextPhien.SetActive(indexHistory > 0);

        // Page count rounds up, for example a total of 23 bets at 10 per page gives 3 pages.
        xoPageController.InitPage(Mathf.CeilToInt(taiXiuDetail.total / 10f), OnSelectPage);

        int point = taiXiuDetail.Total();
        txtPhien.text = taiXiuDetail.ToString();
        txtPoint.text = "= " + point;

        // Exactly one tick is active: index 0 for a point of 10 or less, index 1 for 11 or more.
        gWinTicks[0].SetActive(point <= 10);
        gWinTicks[1].SetActive(point > 10);

        uiDice.Show(new int[] { taiXiuDetail.data.DiceNumber1, taiXiuDetail.data.DiceNumber2, taiXiuDetail.data.DiceNumber3 });
        
        txtTotalDatTai.text = Common.ConvertStringMoney(taiXiuDetail.data.totalBetTai);
        txtTotalDatXiu.text = Common.ConvertStringMoney(taiXiuDetail.data.totalBetXiu);

        txtTotalHoanTai.text = Common.ConvertStringMoney(taiXiuDetail.data.totalRefunTai);
        txtTotalHoanXiu.text = Common.ConvertStringMoney(taiXiuDetail.data.totalRefunXiu);
    }

    void LoadUserDetail()
    {
        // All pooled rows are returned before borrowing, so rows from the previous page or session
        // do not stay on screen.
        xoUserItemPoolManager.GiveBackAll();

        // The row index restarts at 0 for each side and is passed to each item's Load.
        int index = 0;

        foreach (ESTaiXiuWebDetailBet item in taiXiuDetail.data.tai)
        {
            UILTaiXiuGameInfoItem uiItem = xoUserItemPoolManager.BorrowObject<UILTaiXiuGameInfoItem>();
            uiItem.Load(item, index);
            uiItem.transform.SetParent(gUserTaiContent.transform);
            uiItem.gameObject.SetActive(true);
            index++;
        }

        index = 0;
        
        foreach (ESTaiXiuWebDetailBet item in taiXiuDetail.data.xiu)
        {
            UILTaiXiuGameInfoItem uiItem = xoUserItemPoolManager.BorrowObject<UILTaiXiuGameInfoItem>();
            uiItem.Load(item, index);
            uiItem.transform.SetParent(gUserXiuContent.transform);
            uiItem.gameObject.SetActive(true);
            index++;
        }
    }
}
