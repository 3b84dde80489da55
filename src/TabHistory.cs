/*
 * Shows paged lists of the player's history in five categories: games, purchases, rewards, money
 * transfers and GO transfers. Init picks a category, clears all cached pages, recolors the tab
 * buttons and titles, and requests page 1 through OnSelectPage. The owning layer later passes each
 * parsed reply to the matching AddData overload. The first reply after Init sets the page count on
 * xoPageController, whose page clicks call OnSelectPage again, and every reply redraws the rows in
 * LoadData from pooled items. OnDisable resets the tab and cached data, so the next Init reloads
 * from scratch.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TabHistory : MonoBehaviour
{
    #region Message define
    /// <summary>
    /// Values index btTabs, btImageTabs and txtTitles, and ButtonChangeTabClickListener receives
    /// them as ints.
    /// </summary>
    public enum Tab
    {
        None = -1,
        Game,
        Purchase,
        Reward,
        TransferMoney,
        TransferGo,
    }

    #endregion

    #region Define   
    public XOPageController  xoPageController;
    public XOObjectPoolManager xoItemPoolManager;
    public GameObject gContent;
    public List<Text> btTabs;
    public List<Image> btImageTabs;
    /// <summary>
    /// Category currently shown; None until Init runs and again after the object is disabled.
    /// </summary>
    public Tab curTab = Tab.None;
    public List<GameObject> txtTitles;
    /// <summary>
    /// Rows requested per page; the total count is also divided by it to get the number of pages.
    /// </summary>
    public int pageSize;
    #endregion

    #region Variable define
    /// <summary>
    /// Latest page for each category; null means no reply has arrived since Init, which is how
    /// AddData knows to set up the page control.
    /// </summary>
    private MHistoryPlayGameGWData gameData;
    private MHistoryPurchaseGWData purchaseData;
    private MHistoryRewardGWData rewardData;
    private MHistoryTransferGoGWData transferData;
    private MHistoryTransferData transferMoneyData;
    #endregion

    #region Private functions   
    private void OnDisable()
    {
        curTab = Tab.None;
        purchaseData = null;
        rewardData = null;
        transferData = null;
        gameData = null;
        transferMoneyData = null;
    }
    #endregion

    #region Public functions
    #endregion

    #region UI Event
    public void ButtonChangeTabClickListener(int idx)
    {
        Init((Tab)idx);
    }

    public void OnSelectPage(int page)
    {
        // LoadData hides the indicator when the reply is drawn.
        UILayerController.Instance.ShowLoading();
        switch (curTab)
        {
            case Tab.None:
                break;
            case Tab.Game:
                SendRequest.SendGetHistoryPageRequest(page, pageSize, WebServiceCode.Code.HistoryGame);
                break;
            case Tab.Purchase:
                SendRequest.SendGetHistoryPageRequest(page, pageSize, WebServiceCode.Code.HistoryPurchase);
                break;
            case Tab.Reward:
                SendRequest.SendGetHistoryPageRequest(page, pageSize, WebServiceCode.Code.HistoryReward);
                break;
            case Tab.TransferGo:
                SendRequest.SendGetHistoryPageRequest(page, pageSize, WebServiceCode.Code.HistoryTransferGo);
                break;
            case Tab.TransferMoney:
                SendRequest.SendGetHistoryPageRequest(page, pageSize, WebServiceCode.Code.HistoryTransferMoney);
                break;
            default:
                break;
        }
    }

    public void Init(Tab tab)
    {
        // Clicking the active tab does nothing, so the current page stays in place.
        if (curTab == tab) return;
        curTab = tab;
        // Clearing every cache makes the next AddData treat its reply as the first one and rebuild
        // the page count.
        gameData = null;
        purchaseData = null;
        rewardData = null;
        transferData = null;
        transferMoneyData = null;
        LoadButton();
        // The panel is activated before the request so it is visible while page 1 loads.
        gameObject.SetActive(true);
        OnSelectPage(1);
    }

    public void AddData(MHistoryPlayGameGWData data)
    {
        // Only the first reply since Init sets the page control; later pages just replace the
        // data, so the page count and callback stay as they are.
        if (gameData == null)
        {
            gameData = data;
            InitPageControl(gameData.Count);
        }
        else
        {
            gameData = data;
        }
        LoadData();
    }

    public void AddData(MHistoryPurchaseGWData data)
    {
        if (purchaseData == null)
        {
            purchaseData = data;
            InitPageControl(purchaseData.Count);
        }
        else
        {
            purchaseData = data;
        }
        LoadData();
    }

    public void AddData(MHistoryRewardGWData data)
    {
        if (rewardData == null)
        {
            rewardData = data;
            InitPageControl(rewardData.Count);
        }
        else
        {
            rewardData = data;
        }
        LoadData();
    }

    public void AddData(MHistoryTransferGoGWData data)
    {
        if (transferData == null)
        {
            transferData = data;
            InitPageControl(transferData.Count);
        }
        else
        {
            transferData = data;
        }
        LoadData();
    }

    public void AddData(MHistoryTransferData data)
    {
        if (transferMoneyData == null)
        {
            transferMoneyData = data;
            InitPageControl(transferMoneyData.Count);
        }
        else
        {
            transferMoneyData = data;
        }
        LoadData();
    }

    private void InitPageControl(int count)
    {
        // Pages are rounded up; for example, a Count of 23 with pageSize 10 gives 2.3, so 3 pages.
        xoPageController.InitPage(
            Mathf.CeilToInt(count / (float)pageSize), OnSelectPage);
    }

    private void LoadButton()
    {
        btTabs.ForEach(a => a.color = Color.white);
        btImageTabs.ForEach(a => a.color = Color.white);

        // These lists must follow the Tab enum order so that curTab can index them.
        btTabs[(int)curTab].color = Color.yellow;
        btImageTabs[(int)curTab].color = Color.yellow;

        txtTitles.ForEach(a => a.SetActive(false));
        txtTitles[(int)curTab].SetActive(true);
    }

    private void LoadData()
    {
        UILayerController.Instance.HideLoading();
        // All pooled rows are returned before new ones are borrowed, so a page never shows rows
        // left over from the previous one.
        xoItemPoolManager.GiveBackAll();
        // Rows are drawn from curTab's cache, whichever AddData overload was called.
        switch (curTab)
        {
            case Tab.Game:
                for (int i = 0; i < gameData.Entities.Count; i++)
                {
                    var item = xoItemPoolManager.BorrowObject<UILHistoryItem>();
                    // Each row gets its index within the page along with its entity.
                    item.Init(gameData.Entities[i], i);
                    item.transform.SetParent(gContent.transform);
                    item.gameObject.SetActive(true);
                }
                break;
            case Tab.Purchase:
                for (int i = 0; i < purchaseData.Entities.Count; i++)
                {
                    var item = xoItemPoolManager.BorrowObject<UILHistoryItem>();
                    item.Init(purchaseData.Entities[i], i);
                    item.transform.SetParent(gContent.transform);
                    item.gameObject.SetActive(true);
                }
                break;
            case Tab.Reward:
                for (int i = 0; i < rewardData.Entities.Count; i++)
                {
                    var item = xoItemPoolManager.BorrowObject<UILHistoryItem>();
                    item.Init(rewardData.Entities[i], i);
                    item.transform.SetParent(gContent.transform);
                    item.gameObject.SetActive(true);
                }
                break;
            case Tab.TransferGo:
                for (int i = 0; i < transferData.Entities.Count; i++)
                {
                    var item = xoItemPoolManager.BorrowObject<UILHistoryItem>();
                    item.Init(transferData.Entities[i], i);
                    item.transform.SetParent(gContent.transform);
                    item.gameObject.SetActive(true);
                }
                break;
            case Tab.TransferMoney:
                for (int i = 0; i < transferMoneyData.Entities.Count; i++)
                {
                    var item = xoItemPoolManager.BorrowObject<UILHistoryItem>();
                    item.Init(transferMoneyData.Entities[i], i);
                    item.transform.SetParent(gContent.transform);
                    item.gameObject.SetActive(true);
                }
                break;
        }
    }
    #endregion
}
