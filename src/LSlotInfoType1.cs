/*
 * Fills one ten-row table in three modes: a help page, the player's history, and a ranking with
 * two tabs. History and the top-jackpot tab fetch each page from the server through SendRequest.
 * The big-win tab pages through winList strings held in memory. currentButton selects the mode for
 * LoadPageData and ShowPageData, with null meaning history, and currentPage and maxPage bound the
 * next and back buttons. InitHistory or InitRank must run before paging, since they set the mode,
 * the column headers and the first page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class LSlotInfoType1 : UILayer
{
    [Header("--------------------------------------------------")]
    [Space(40)]
    public GameObject gHelpContent;
    public GameObject gStatisticContent;

    [Space(40)]
    public XOButton btTopJackPot;
    public XOButton btTopWinSpecial;

    [Space(10)]
    public Text txtTitle;
    public Text txtTime;
    public Text txtName;
    public Text txtCuoc;
    public Text txtWin;
    public Text txtPage;

    [Space(10)]
    public GameObject gTableContent;
    public GameObject gItemContent;
    public GameObject gTitleContent;

    [Space(5)]
    public Vector2 posYTableContent;
    public Vector2 posYItemContent;
    public Vector2 posYTitleContent;
    public Vector2 posYTxtPage;

    [Space(10)]
    public Image imgTitle;
    /// <summary>
    /// Indexed by ChangeTitle: 0 is help, 1 is history and 2 is ranking.
    /// </summary>
    public Sprite[] sprTitles;
    public string[] strTitles;

    [Space(10)]
    public List<UILSlotInfoType1Item> uiItems;

    /// <summary>
    /// Tab used for paging; null means history mode.
    /// </summary>
    XOButton currentButton;
    List<string> currentWinSpecialDatas;
    /// <summary>
    /// Big-win strings, held in reverse order of winList.
    /// </summary>
    List<string> dataBigWin;
    public ESSlotType1TopJackpot dataJackpot;

    int currentPage;
    int maxPage;
    // The page dataJackpot holds.
    int jackpotPage;
    #region Info Layer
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
        // Both tab buttons are left non-interactable; SelectStatisticTab sets them again when the
        // ranking reopens.
        gHelpContent.SetActive(false);
        gStatisticContent.SetActive(false);
        btTopJackPot.XOInteractable = false;
        btTopWinSpecial.XOInteractable = false;
    }
    #endregion

    #region User Interactive

    public void ButtonNextPageClickListener()
    {
        LoadPageData(currentPage + 1);
    }

    public void ButtonBackPageClickListener()
    {
        LoadPageData(currentPage - 1);
    }

    public void ButtonTopJackpotClickListener()
    {
        currentButton = btTopJackPot;
        SelectStatisticTab();
    }

    public void ButtonTopWinSpecialClickListener()
    {
        currentButton = btTopWinSpecial;
        SelectStatisticTab();
    }

    #endregion

    #region Info Layer

    public void InitHelp()
    {
        ChangeTitle(0);
        gHelpContent.SetActive(true);
    }

    public void InitHistory(ESSlotType1Log logData)
    {
        ChangeTitle(1);

        currentButton = null;
        gStatisticContent.SetActive(true);

        if (gTableContent != null)
        {
            gTableContent.transform.localPosition = new Vector3(0, posYTableContent.x, 0);
            gItemContent.transform.localPosition = new Vector3(0, posYItemContent.x, 0);
            gTitleContent.transform.localPosition = new Vector3(0, posYTitleContent.x, 0);
            txtPage.transform.localPosition = new Vector3(0, posYTxtPage.x, 0);
        }

        btTopJackPot.gameObject.SetActive(false);
        btTopWinSpecial.gameObject.SetActive(false);

        // The headers are relabelled so the row cells, which are always filled in a fixed order,
        // read as ID, bet, time and win.
        txtTime.text = "Ván ID";
        txtCuoc.text = "Mức cược";
        txtName.text = "Thời gian";
        txtWin.text = "Thắng";

        currentPage = 1;
        // Ceiling of the total over ten: 25 records give 2 + 1 = 3 pages. Zero records give 0
        // pages, and then LoadPageData refuses every page.
        maxPage = logData.Count / 10 + (logData.Count % 10 == 0 ? 0 : 1);
        ShowHistoryPageData(logData);
    }

    public void ShowHistoryPageData(ESSlotType1Log logData)
    {

        // Rows come from the entities of the current page, while Count in InitHistory sets the
        // page total.
        var count = logData.Entities.Count;

        for (int i = 0; i < uiItems.Count; i++)
        {
            if (count > i)
            {
                var ent = logData.Entities[i];
                // The vanid with the "slot_" prefix removed goes in the first cell, matching the
                // ID header.
                uiItems[i].LoadData(
                    ent.vanid.Replace("slot_", string.Empty),
                    Common.ConvertStringMoney(ent.roombet),
                    ent.GetDateTime().ToString("dd/MM/yyyy HH:mm"),
                    Common.ConvertStringMoney(ent.addmoney));
            }
            else
            {
                uiItems[i].LoadData(string.Empty, string.Empty, string.Empty, string.Empty);
            }
        }

        txtPage.text = currentPage + "/" + maxPage;
    }

    public void InitRank(ESSlotType1TopJackpot jackpots, string[] winList)
    {
        ChangeTitle(2);
        dataBigWin = new List<string>();
        dataJackpot = jackpots;
        // The jackpot data passed in is taken as page 1, so opening that tab renders it without a
        // request.
        jackpotPage = 1;
        gStatisticContent.SetActive(true);

        if (gTableContent != null)
        {
            gTableContent.transform.localPosition = new Vector3(0, posYTableContent.y, 0);
            gItemContent.transform.localPosition = new Vector3(0, posYItemContent.y, 0);
            gTitleContent.transform.localPosition = new Vector3(0, posYTitleContent.y, 0);
            txtPage.transform.localPosition = new Vector3(0, posYTxtPage.y, 0);
        }

        if (winList != null)
        {
            // Reversed copy, so the last entry of winList is shown first.
            for (int i = winList.Length - 1; i >= 0; i--)
            {
                dataBigWin.Add(winList[i]);
            }
        }

        btTopJackPot.gameObject.SetActive(true);
        btTopWinSpecial.gameObject.SetActive(true);

        txtTime.text = "Thời gian";
        txtCuoc.text = "Mức cược";
        txtName.text = "Tài khoản";
        currentButton = btTopJackPot;
        // The ranking opens on the top-jackpot tab.
        SelectStatisticTab();
    }

    public void ShowJackpotPageData(ESSlotType1TopJackpot jackpots)
    {
        // Replaces the held jackpot page and renders it; LoadPageData has already advanced
        // currentPage before requesting it.
        dataJackpot = jackpots;
        ShowPageData();
    }

    public void SelectStatisticTab()
    {
        // The active tab's button is made non-interactable, so only the other tab can be clicked.
        var isWinSpecial = currentButton.Equals(btTopWinSpecial);
        btTopJackPot.XOInteractable = isWinSpecial;
        btTopWinSpecial.XOInteractable = !isWinSpecial;
        currentPage = 1;
        // maxPage is computed from the total count of the selected source.
        GetMaxPage(isWinSpecial ? dataBigWin.Count : dataJackpot.Count);
        LoadPageData(currentPage);
    }

    public void LoadPageData(int newPage)
    {
        // Out-of-range pages are ignored, including every page when maxPage is 0.
        if (newPage < 1 || newPage > maxPage) return;

        if (currentButton == null)
        {
            // The page number is set before the request is sent, and the table keeps its old rows
            // until that page's data arrives.
            currentPage = newPage;
            UILayerController.Instance.ShowLoading();
            SendRequest.SendGetLogSlot(Database.Instance.currentGame, newPage, 10);
        }
        else if (currentButton.Equals(btTopWinSpecial))
        {
            currentWinSpecialDatas = GetDataTopWinSpecial(newPage);
            // An empty slice leaves the current page unchanged, except that page 1 still renders
            // so an empty list shows blank rows.
            if (currentWinSpecialDatas.Count > 0)
            {
                currentPage = newPage;
                ShowPageData();
            }
            else if (currentPage == 1)
                ShowPageData();
        }
        else
        {
            // jackpotPage records which page dataJackpot holds, so returning to it needs no
            // request.
            if (jackpotPage == newPage)
            {
                ShowPageData();
            }
            else
            {
                currentPage = jackpotPage = newPage;
                UILayerController.Instance.ShowLoading();
                SendRequest.SendGetTopJackpotSlot(Database.Instance.currentGame, newPage, 10);
            }
        }
    }

    public void ShowPageData()
    {
        if (currentButton.Equals(btTopWinSpecial))
        {
            txtWin.text = "Thắng lớn";
            var count = currentWinSpecialDatas.Count;
            for (int i = 0; i < uiItems.Count; i++)
            {
                if (count > i)
                {
                    var item = currentWinSpecialDatas[i];

                    // Each string is split from its end: " lúc " yields the time, " mức cược " the
                    // bet, " thắng " the win, and "TK " the account name. A string missing a
                    // separator throws at parts[1], and a time not in yyyy-MM-dd HH:mm:ss throws
                    // in ParseExact.
                    var parts = Regex.Split(item, " lúc ");
                    DateTime dateTime = DateTime.ParseExact(parts[1], "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    var time = dateTime.ToString("dd/MM/yyyy HH:mm");

                    parts = Regex.Split(parts[0], " mức cược ");
                    var bet = Common.ConvertStringMoney(parts[1]);

                    parts = Regex.Split(parts[0], " thắng ");
                    var money = Common.ConvertStringMoney(parts[1]);

                    parts = Regex.Split(parts[0], "TK ");
                    var name = parts[1];

                    // The cells are passed as time, bet, name and money, matching the ranking
                    // headers.
                    uiItems[i].LoadData(time, bet, name, money);
                }
                else
                {
                    uiItems[i].LoadData(string.Empty, string.Empty, string.Empty, string.Empty);
                }
            }
        }
        else
        {
            txtWin.text = "Trúng hũ";
            var count = dataJackpot.Entities.Count;
            for (int i = 0; i < uiItems.Count; i++)
            {
                if (count > i)
                {
                    var item = dataJackpot.Entities[i];

                    // The bet column is taken from ReferenceTableName.
                    uiItems[i].LoadData(
                        item.GetDateTime().ToString("dd/MM/yyyy HH:mm"),
                        Common.ConvertStringMoney(item.ReferenceTableName),
                        item.TransactionEffectedUserName,
                        Common.ConvertStringMoney(item.TransactionExchangeAmount));
                }
                else
                {
                    uiItems[i].LoadData(string.Empty, string.Empty, string.Empty, string.Empty);
                }
            }
        }

        txtPage.text = currentPage + "/" + maxPage;
    }

    List<string> GetDataTopWinSpecial(int page)
    {
        XODebug.LogWarning("dataBigWin " + dataBigWin.Count);
        // Page 2 starts at index 10 and yields indices 10 to 19; past the end, Skip and Take
        // return fewer entries or none.
        int startIndex = (page - 1) * 10;
        return dataBigWin.Skip(startIndex).Take(10).ToList();
    }

    void GetMaxPage(int count)
    {
        // An empty or short list still gets one page, so its table renders.
        if (count <= 10)
        {
            maxPage = 1;
        }
        else
        {
            // For example, 23 entries give 2 + 1 = 3 pages.
            maxPage = count / 10 + (count % 10 == 0 ? 0 : 1);
        }
    }

    void ChangeTitle(int id)
    {
        // A title image takes precedence; strTitles is used only when imgTitle is unassigned.
        if (imgTitle != null)
        {
            imgTitle.sprite = sprTitles[id];
            return;
        }

        txtTitle.text = strTitles[id];
    }
    #endregion
}
