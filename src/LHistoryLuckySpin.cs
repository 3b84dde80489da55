/*
 * Shows either a mini-game's bet history or a ranking list in one layer, with exactly one of two
 * panels active after any Init. History is paged at 30 rows: Init(game) clears the rows and
 * requests page 1, while Init(data, game) shows rows already fetched and works out the page they
 * reach. History rows call LoadNextPage when bound near the end of the list. It requests the next
 * page until every page is in or 600 rows are held. Replies come back through OnWebServiceResponse
 * while the layer is shown; they are appended to historyMinis and the scroll is reloaded. The
 * stored request code ties later page requests and failure checks to the current game.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LHistoryLuckySpin : UILayer
{
    /// <summary>
    /// HideLayer checks which of the two panels is active to decide which scroll to clear.
    /// </summary>
    public GameObject gHistory;

    public GameObject gRank;

    public LoopVerticalScrollRect scrollRank;

    public LoopVerticalScrollRect scrollHistory;

    /// <summary>
    /// Read by index by the rank rows through datas; datas.Count sets the rank scroll's length.
    /// </summary>
    [HideInInspector]
    public MRankGameMiniData ranks;

    /// <summary>
    /// Shared with the history rows, which read list by index; Init replaces it and each reply
    /// appends to it.
    /// </summary>
    [HideInInspector]
    public MHistoryGameMiniData historyMinis;

    [HideInInspector]
    public ESGameCode game;

    /// <summary>
    /// Set in each history Init and reused for every later page request.
    /// </summary>
    private WebServiceCode.Code code;

    /// <summary>
    /// One-based page number of the last page requested or covered by the rows held.
    /// </summary>
    [HideInInspector]
    public int currPage;

    /// <summary>
    /// Cap on rows held: once list.Count reaches it, LoadNextPage sends no more requests.
    /// </summary>
    private int maxCount = 600;

    /// <summary>
    /// Listens for responses only while shown, once even when shown again while showing. It
    /// unsubscribes before hiding.
    /// </summary>
    public override void ShowLayer()
    {
        base.ShowLayer();
        WebServiceController.Instance.OnWebServiceResponse -= this.OnWebServiceResponse;
        WebServiceController.Instance.OnWebServiceResponse += this.OnWebServiceResponse;
    }

    public override void BeforeHideLayer()
    {
        base.BeforeHideLayer();
        WebServiceController.Instance.OnWebServiceResponse -= this.OnWebServiceResponse;
    }

    public override void HideLayer()
    {
        base.HideLayer();
        // Only the active panel's scroll is cleared; the other panel was already hidden by Init.
        if (this.gHistory.activeSelf)
        {
            this.scrollHistory.RemoveCells();
        }
        else if (this.gRank.activeSelf)
        {
            this.scrollRank.RemoveCells();
        }
    }

    /// <summary>
    /// Each history page overwrites totalCount, appends its rows to those already held, and reloads
    /// the scroll with the full count. A failed request only hides the loading view.
    /// </summary>
    private void OnWebServiceResponse(WebServiceCode.Code code, WebServiceStatus.Status status, string data, string baseData)
    {
        // Only a failure for the stored code returns early here; replies for codes outside the
        // switch fall through and are ignored.
        if (code == this.code && status != WebServiceStatus.Status.OK)
        {
            UILayerController.Instance.HideLoading();
            return;
        }
        switch (code)
        {
            case WebServiceCode.Code.GetHistoryVQMM:
                {
                    MHistoryGameMiniData page = JsonUtility.FromJson<MHistoryGameMiniData>(data);
                    this.historyMinis.totalCount = page.totalCount;
                    this.historyMinis.list.AddRange(page.list);
                    // The scroll is loaded with the full count held, not the page size, so earlier
                    // rows stay reachable after the append.
                    this.scrollHistory.Load(this.historyMinis.list.Count);
                    UILayerController.Instance.HideLoading();
                    break;
                }
            case WebServiceCode.Code.GetHistoryMiniPoker:
                {
                    MHistoryGameMiniData page = JsonUtility.FromJson<MHistoryGameMiniData>(data);
                    this.historyMinis.totalCount = page.totalCount;
                    this.historyMinis.list.AddRange(page.list);
                    this.scrollHistory.Load(this.historyMinis.list.Count);
                    UILayerController.Instance.HideLoading();
                    break;
                }
            case WebServiceCode.Code.GetHistoryCaoThap:
                {
                    MHistoryGameMiniData page = JsonUtility.FromJson<MHistoryGameMiniData>(data);
                    this.historyMinis.totalCount = page.totalCount;
                    this.historyMinis.list.AddRange(page.list);
                    this.scrollHistory.Load(this.historyMinis.list.Count);
                    UILayerController.Instance.HideLoading();
                    break;
                }
            case WebServiceCode.Code.GetHistoryDaQuy:
                {
                    MHistoryGameMiniData page = JsonUtility.FromJson<MHistoryGameMiniData>(data);
                    this.historyMinis.totalCount = page.totalCount;
                    this.historyMinis.list.AddRange(page.list);
                    this.scrollHistory.Load(this.historyMinis.list.Count);
                    UILayerController.Instance.HideLoading();
                    break;
                }
            case WebServiceCode.Code.GetHistoryDaoMo:
                {
                    MHistoryGameMiniData page = JsonUtility.FromJson<MHistoryGameMiniData>(data);
                    this.historyMinis.totalCount = page.totalCount;
                    this.historyMinis.list.AddRange(page.list);
                    this.scrollHistory.Load(this.historyMinis.list.Count);
                    UILayerController.Instance.HideLoading();
                    break;
                }
        }
    }

    /// <summary>
    /// Shows history that was fetched already, 30 rows a page: later pages follow the rows held, from
    /// this game's history. Games not in the switch keep the previous code.
    /// </summary>
    public void Init(MHistoryGameMiniData data, ESGameCode game)
    {
        this.historyMinis = data;
        this.game = game;
        // Ceiling division by the page size: 0 rows give page 0, 30 rows give 1, 31 rows give 2,
        // so the next request asks for the page after that.
        this.currPage = (data.list.Count + 29) / 30;
        this.code = game switch
        {
            ESGameCode.LuckySpin => WebServiceCode.Code.GetHistoryVQMM,
            ESGameCode.MiniPoker => WebServiceCode.Code.GetHistoryMiniPoker,
            ESGameCode.UpAndDown => WebServiceCode.Code.GetHistoryCaoThap,
            ESGameCode.DaQuy => WebServiceCode.Code.GetHistoryDaQuy,
            ESGameCode.DaoMo => WebServiceCode.Code.GetHistoryDaoMo,
            _ => this.code
        };
        this.gHistory.SetActive(true);
        this.gRank.SetActive(false);
        // No request is sent here; only the rows passed in are shown until LoadNextPage asks for
        // more.
        this.scrollHistory.Load(data.list.Count);
    }

    public void Init(MRankGameMiniData data)
    {
        this.ranks = data;
        this.gHistory.SetActive(false);
        this.gRank.SetActive(true);
        this.scrollRank.Load(data.datas.Count);
    }

    /// <summary>
    /// Starts from page 1 with 30 rows per page, without the rows held before. Games not in the
    /// switch keep the previous code.
    /// </summary>
    public void Init(ESGameCode game)
    {
        this.game = game;
        // A fresh empty list, so the first reply's AddRange starts from no rows.
        this.historyMinis = new MHistoryGameMiniData { list = new List<MGameMiniPokerHistoryItem>() };
        this.gHistory.SetActive(true);
        this.gRank.SetActive(false);
        // Empties the scroll before page 1 arrives.
        this.scrollHistory.Load(0);
        this.currPage = 1;
        switch (game)
        {
            case ESGameCode.LuckySpin:
                this.code = WebServiceCode.Code.GetHistoryVQMM;
                break;
            case ESGameCode.MiniPoker:
                this.code = WebServiceCode.Code.GetHistoryMiniPoker;
                break;
            case ESGameCode.UpAndDown:
                this.code = WebServiceCode.Code.GetHistoryCaoThap;
                break;
            case ESGameCode.DaQuy:
                this.code = WebServiceCode.Code.GetHistoryDaQuy;
                break;
            case ESGameCode.DaoMo:
                this.code = WebServiceCode.Code.GetHistoryDaoMo;
                break;
        }
        // The page size 30 must match the one LoadNextPage uses to count pages.
        SendRequest.SendHistoryMiniGame(this.currPage, Common.ConvertIdGame(game), 30, this.code);
    }

    public void LoadNextPage()
    {
        // Ceiling of totalCount / 30: totalCount 95 gives 3 pages plus a remainder of 5, so 4
        // pages; 90 gives exactly 3.
        int pageCount = (this.historyMinis.totalCount % 30 == 0) ? (this.historyMinis.totalCount / 30) : (this.historyMinis.totalCount / 30 + 1);
        // Stops when currPage already reaches the last page or the rows hit the cap. For example,
        // totalCount 95 and currPage 4 give 4 > 3, so it returns. Before any reply, totalCount is
        // 0, so pageCount is 0 and no request is sent.
        if (this.currPage > pageCount - 1 || this.historyMinis.list.Count >= this.maxCount)
        {
            return;
        }
        this.currPage++;
        SendRequest.SendHistoryMiniGame(this.currPage, Common.ConvertIdGame(this.game), 30, this.code);
    }
}
