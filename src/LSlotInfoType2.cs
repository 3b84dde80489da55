/*
 * Slot info layer with two contents. The first is a help tutorial whose pages cross-fade with
 * LeanTween. The second is a statistics table with three sources: play history, fetched from the
 * server page by page; top jackpot, also fetched page by page; and big wins, which arrive as one
 * list of strings and are paged locally. Every table page has 10 rows written into uiItems.
 * currentButton tells the modes apart: null means history, otherwise it is the selected ranking
 * tab. LoadPageData decides whether to send a request or redraw held data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class LSlotInfoType2 : UILayer
{
    [Header("--------------------------------------------------")]
    [Space(40)]
    public GameObject gHelpContent;
    public GameObject gStatisticContent;

    [Space(40)]
    [Header("TUTORIAL")]
    public Button btTutorialNext;
    public Button btTutorialBack;
    [Space(10)]
    public List<GameObject> gTutorialPages;
    /// <summary>
    /// Indexed in parallel with gTutorialPages: the same index fades the same page.
    /// </summary>
    public List<CanvasGroup> canvasTutorialPages;


    [Space(40)]
    [Header("TOP + HISTORY")]
    public XOButton btTopJackPot;
    public XOButton btTopWinSpecial;
    [Space(10)]
    public Image imgTitle;
    public List<Sprite> sprTitles;
    [Space(10)]
    public Text txtTitle;
    public Text txtTime;
    public Text txtName;
    public Text txtCuoc;
    public Text txtWin;
    public Text txtPage;
    public List<string> strTitles;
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
    public List<UILSlotInfoType1Item> uiItems;


    /// <summary>
    /// Null in history mode. Otherwise it is the selected ranking tab button.
    /// </summary>
    private XOButton currentButton;
    /// <summary>
    /// The 10 or fewer big-win strings of the current page.
    /// </summary>
    private List<string> currentWinSpecialDatas;
    /// <summary>
    /// The big-win list in reverse order of the received array.
    /// </summary>
    private List<string> dataBigWin;
    /// <summary>
    /// Holds one server page of jackpot entries, not the whole list. Its Count is used as the total
    /// for paging.
    /// </summary>
    public ESSlotType1TopJackpot dataJackpot;

    /// <summary>
    /// Statistics pages are numbered from 1.
    /// </summary>
    private int currentPage;
    private int maxPage;
    // The page dataJackpot holds.
    private int jackpotPage;

    private int maxTutorialPage;
    private int currentTutorialPage;

    public override void StartLayer()
    {
        base.StartLayer();
        // currentTutorialPage keeps its default of 0 until the first tutorial fade finishes.
        ResetData();
    }

    public override void ShowLayer()
    {
        base.ShowLayer();
    }

    public override void ReloadLayer()
    {
        base.ReloadLayer();
    }

    void ResetData()
    {
        currentPage = 0;
        maxTutorialPage = gTutorialPages.Count;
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
        gHelpContent.SetActive(false);
        gStatisticContent.SetActive(false);
        // currentTutorialPage is kept, so InitHelp reopens the last viewed page.
        gTutorialPages.ForEach(a => { a.gameObject.SetActive(false); });
        // The buttons are re-enabled in case the layer was hidden during a fade, when they are
        // disabled.
        btTutorialNext.enabled = true;
        btTutorialBack.enabled = true;
        btTopJackPot.XOInteractable = false;
        btTopWinSpecial.XOInteractable = false;
    }

    #region ---------------**** BUTTON LISTENER - TỔNG HỢP ****---------------
    public void ButtonTotorialNextPageClickListener()
    {
        LoadPage(currentTutorialPage + 1);
    }

    public void ButtonTotorialBackPageClickListener()
    {
        LoadPage(currentTutorialPage - 1);
    }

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

    #region ---------------**** HELP - TUTORIAL ****---------------
    public void InitHelp()
    {
        // Shows the remembered page at once, without a fade.
        gTutorialPages[currentTutorialPage].SetActive(true);
        canvasTutorialPages[currentTutorialPage].alpha = 1;
        gHelpContent.SetActive(true);
    }

    public void LoadPage(int newPage)
    {
        // The buttons stay disabled until the fade-out finishes, because currentTutorialPage only
        // changes then, and a second click before that would fade from the wrong page.
        btTutorialNext.enabled = false;
        btTutorialBack.enabled = false;

        // Paging wraps around: with 4 pages, next from page 3 goes to 0, and back from page 0 goes
        // to 3.
        if (newPage >= maxTutorialPage)
        {
            newPage = 0;
        }
        else if (newPage < 0)
        {
            newPage = maxTutorialPage - 1;
        }

        canvasTutorialPages[currentTutorialPage].alpha = 1;
        gTutorialPages[currentTutorialPage].SetActive(true);

        canvasTutorialPages[newPage].alpha = 0;
        gTutorialPages[newPage].SetActive(true);

        // Both 0.4 second tweens run at once. The new page fades in while the old one fades out,
        // and each completion handler pins the final alpha.
        LeanTween.value(gTutorialPages[newPage], (value) =>
        {
            canvasTutorialPages[newPage].alpha = value;
        }, 0, 1, 0.4f).setOnComplete(() =>
        {
            canvasTutorialPages[newPage].alpha = 1;
        });

        LeanTween.value(gTutorialPages[currentTutorialPage], (value) =>
        {
            canvasTutorialPages[currentTutorialPage].alpha = value;
        }, 1, 0, 0.4f).setOnComplete(() =>
        {
            // currentTutorialPage still names the old page here, so the old page is hidden before
            // the index moves to newPage.
            canvasTutorialPages[currentTutorialPage].alpha = 0;
            gTutorialPages[currentTutorialPage].SetActive(false);
            currentTutorialPage = newPage;

            btTutorialNext.enabled = true;
            btTutorialBack.enabled = true;
        });
    }
    #endregion

    #region ---------------**** LỊCH SỬ - HISTORY ****---------------
    public void InitHistory(ESSlotType1Log logData)
    {
        // A layout uses either a text title or a sprite title. Index 0 is for history and index 1
        // is for ranking.
        if (txtTitle == null)
        {
            imgTitle.sprite = sprTitles[0];
        }
        else
        {
            txtTitle.text = strTitles[0];
        }
        currentButton = null;

        gStatisticContent.SetActive(true);

        // The x values of the posY vectors are the history layout, and the y values are the
        // ranking layout.
        if (gTableContent != null)
        {
            gTableContent.transform.localPosition = new Vector3(0, posYTableContent.x, 0);
            gItemContent.transform.localPosition = new Vector3(0, posYItemContent.x, 0);
            gTitleContent.transform.localPosition = new Vector3(0, posYTitleContent.x, 0);
            txtPage.transform.localPosition = new Vector3(0, posYTxtPage.x, 0);
        }

        btTopJackPot.gameObject.SetActive(false);
        btTopWinSpecial.gameObject.SetActive(false);

        txtTime.text = "Ván ID";
        txtCuoc.text = "Mức cược";
        // The header order follows the LoadData arguments: round id, bet, time, win.
        txtName.text = "Thời gian";
        txtWin.text = "Thắng";

        currentPage = 1;
        // Count is the total number of log rows. Rounding up, 25 rows give 2 + 1 = 3 pages.
        maxPage = logData.Count / 10 + (logData.Count % 10 == 0 ? 0 : 1);

        ShowHistoryPageData(logData);
    }

    public void ShowHistoryPageData(ESSlotType1Log logData)
    {
        // Entities holds only the current page's rows. Rows past them are blanked.
        int count = logData.Entities.Count;

        for (int i = 0; i < uiItems.Count; i++)
        {
            if (count > i)
            {
                ESSlotType1LogItem logItem = logData.Entities[i];
                // The "slot_" prefix is removed from the round id before display.
                uiItems[i].LoadData(logItem.vanid.Replace("slot_", string.Empty), Common.ConvertStringMoney(logItem.roombet), logItem.GetDateTime().ToString("dd/MM/yyyy HH:mm"), Common.ConvertStringMoney(logItem.addmoney));
            }
            else
            {
                uiItems[i].LoadData(string.Empty, string.Empty, string.Empty, string.Empty);
            }
        }
        txtPage.text = string.Format("{0}/{1}", currentPage, maxPage);
    }
    #endregion

    #region ---------------**** TOP JACKPOT - TOP WIN ****---------------
    public void InitRank(ESSlotType1TopJackpot jackpots, string[] winList)
    {
        if (txtTitle == null)
        {
            imgTitle.sprite = sprTitles[1];
        }
        else
        {
            txtTitle.text = strTitles[1];
        }

        // The big-win list is rebuilt on every call, so old entries do not carry over.
        dataBigWin = new List<string>();

        dataJackpot = jackpots;
        // The given jackpots are treated as page 1, so the first jackpot tab selection draws them
        // without a request.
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
            // Reversed, so the last string of winList appears first.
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

        // The ranking view always opens on the jackpot tab.
        currentButton = btTopJackPot;
        SelectStatisticTab();
    }

    public void ShowJackpotPageData(ESSlotType1TopJackpot jackpots)
    {
        // It receives a fetched page, while currentPage was already set by LoadPageData when the
        // request went out.
        dataJackpot = jackpots;
        ShowPageData();
    }

    /// <summary>
    /// The tab whose button was clicked becomes non-interactable and the other becomes clickable.
    /// The local isWinSpecial flag is true on the big-win tab, so it picks dataBigWin for the page
    /// count.
    /// </summary>
    public void SelectStatisticTab()
    {
        bool isWinSpecial = currentButton.Equals(btTopWinSpecial);
        btTopJackPot.XOInteractable = isWinSpecial;
        btTopWinSpecial.XOInteractable = !isWinSpecial;

        currentPage = 1;
        // maxPage comes from the big-win list length or from dataJackpot.Count, depending on the
        // tab.
        GetMaxPage(isWinSpecial ? dataBigWin.Count : dataJackpot.Count);
        LoadPageData(currentPage);
    }

    public void LoadPageData(int newPage)
    {
        // Out-of-range pages are ignored, so Back on page 1 and Next on the last page do nothing.
        if (newPage < 1 || newPage > maxPage)
        {
            return;
        }

        if (currentButton == null)
        {
            currentPage = newPage;
            UILayerController.Instance.ShowLoading();
            // History asks the server for this page with 10 rows. Nothing is redrawn here.
            SendRequest.SendGetLogSlot(Database.Instance.currentGame, newPage, 10);
            return;
        }

        #region GET_DATA
        if (currentButton.Equals(btTopWinSpecial))
        {
            currentWinSpecialDatas = GetDataTopWinSpecial(newPage);
            if (currentWinSpecialDatas.Count > 0)
            {
                currentPage = newPage;
                ShowPageData();
            }
            else
            {
                // An empty slice is still drawn on page 1, which shows a blank table.
                if (currentPage == 1)
                {
                    ShowPageData();
                }
            }
        }
        else
        {
            // A page already held (page 1 from InitRank on the first selection of the jackpot
            // tab) is drawn without a new request.
            if (jackpotPage == newPage)
            {
                ShowPageData();
            }
            else
            {
                // jackpotPage moves to the new page before the reply arrives, so clicking the same
                // page again redraws without a request.
                currentPage = jackpotPage = newPage;
                UILayerController.Instance.ShowLoading();
                SendRequest.SendGetTopJackpotSlot(Database.Instance.currentGame, newPage, 10);
            }
        }
        #endregion
    }

    public void ShowPageData()
    {
        if (currentButton.Equals(btTopWinSpecial))
        {
            txtWin.text = "Thắng lớn";
            int count = currentWinSpecialDatas.Count;

            for (int i = 0; i < uiItems.Count; i++)
            {
                if (count > i)
                {
                    // Each string is read from the right: text after " lúc " is the time, then the
                    // " mức cược " part is the bet, then the " thắng " part is the amount, then
                    // the name after "TK ". A string missing a separator throws an
                    // IndexOutOfRangeException, and a time not in yyyy-MM-dd HH:mm:ss throws a
                    // FormatException.
                    string[] parts = Regex.Split(currentWinSpecialDatas[i], " lúc ");
                    DateTime dateTime = DateTime.ParseExact(parts[1], "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    string time = dateTime.ToString("dd/MM/yyyy HH:mm");
                    parts = Regex.Split(parts[0], " mức cược ");
                    string bet = Common.ConvertStringMoney(parts[1]);
                    parts = Regex.Split(parts[0], " thắng ");
                    string money = Common.ConvertStringMoney(parts[1]);
                    parts = Regex.Split(parts[0], "TK ");
                    string name = parts[1];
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
            int count = dataJackpot.Entities.Count;

            for (int i = 0; i < uiItems.Count; i++)
            {
                if (count > i)
                {
                    ESSlotType1TopJackpotItem item = dataJackpot.Entities[i];
                    // ReferenceTableName is shown as the bet amount.
                    uiItems[i].LoadData(item.GetDateTime().ToString("dd/MM/yyyy HH:mm"), Common.ConvertStringMoney(item.ReferenceTableName), item.TransactionEffectedUserName, Common.ConvertStringMoney(item.TransactionExchangeAmount));
                }
                else
                {
                    uiItems[i].LoadData(string.Empty, string.Empty, string.Empty, string.Empty);
                }
            }
        }

        txtPage.text = string.Format("{0}/{1}", currentPage, maxPage);
    }

    List<string> GetDataTopWinSpecial(int page)
    {
        XODebug.LogWarning("dataBigWin " + dataBigWin.Count);
        // Page 2 starts at index 10 and takes at most 10 strings, indices 10 to 19.
        int indexFrom = (page - 1) * 10;
        return dataBigWin.Skip(indexFrom).Take(10).ToList();
    }

    void GetMaxPage(int count)
    {
        // Zero items still give one page. For larger counts, 25 items give 3 pages and 30 items
        // give 3.
        if (count <= 10)
        {
            maxPage = 1;
        }
        else
        {
            maxPage = count / 10 + (count % 10 == 0 ? 0 : 1);
        }
    }
    #endregion
}
