using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Đá quý: a 3x3 gem slot played over the web service. One request per press at the chosen stake
/// on the chosen lines; the answer's nine gems are laid out, the winning lines lit, then the
/// message, balance and jackpot are shown.
/// </summary>
public class LGameDaQuy : UILayer
{
    [Space(20)]
    public XOTextValueChange txtHu;
    public Text txtStatus;
    public GameObject gStatus;
    public Transform transJackpot;
    public Button btPlay;
    public List<Button> imgButtonBet;
    public List<Text> txtButtonBet;
    public Sprite[] sprButton;

    /// <summary>
    /// Chín ô, đọc theo hàng như MGameDaQuyItem.GetItems trả về.
    /// </summary>
    [Space(10)]
    public List<Image> imgItems;
    /// <summary>
    /// Hình viên đá theo mã viên đá của server.
    /// </summary>
    public Sprite[] sprItems;
    /// <summary>
    /// Đường thắng, theo số đường 1..n.
    /// </summary>
    public List<GameObject> gLines;
    public int numberLine = 8;

    private int idxBet;
    private int idxLastBet;
    private List<int> bet = new List<int>();

    private MGameMiniData mGameData;
    private MGameDaQuyItem mData;
    private DateTime lastUpdateMoney;
    private bool spinning;
    private Jackpot jackPot;

    public override void ShowLayer()
    {
        base.ShowLayer();
        WebServiceController.Instance.OnWebServiceResponse += OnWebServiceResponse;
    }

    public override void HideLayer()
    {
        base.HideLayer();
        WebServiceController.Instance.OnWebServiceResponse -= OnWebServiceResponse;
        if (jackPot != null)
        {
            Destroy(jackPot.gameObject);
            jackPot = null;
        }
    }

    public void Init(MGameMiniData mData)
    {
        mGameData = mData;
        if (bet.Count <= 0)
        {
            for (int i = 0; i < mData.datas.Count; i++)
            {
                bet.Add(mData.datas[i].money_bet);
            }
            for (int i = 0; i < txtButtonBet.Count; i++)
            {
                imgButtonBet[i].gameObject.SetActive(i < bet.Count);
                if (i < bet.Count)
                {
                    txtButtonBet[i].text = Common.ConvertSubMoneyString(bet[i], 3, false);
                }
            }
            // Bắt đầu ở mức cược giữa.
            idxBet = bet.Count / 2;
        }
        btPlay.interactable = true;
        gStatus.SetActive(false);
        gLines.ForEach(a => a.SetActive(false));
        SelectButton();
    }

    /// <summary>
    /// Chơi tất cả các đường, gửi dạng "1-2-...-n" như đường thắng server trả về.
    /// </summary>
    public void ButtonPlayClickListener()
    {
        if (jackPot != null)
        {
            Destroy(jackPot.gameObject);
            jackPot = null;
        }
        btPlay.interactable = false;
        gStatus.SetActive(false);
        gLines.ForEach(a => a.SetActive(false));
        idxLastBet = idxBet;
        SendRequest.SendDiamonRequest(bet[idxBet], string.Join("-", Enumerable.Range(1, numberLine)));
    }

    public void ButtonBetClickListener(int idx)
    {
        if (spinning)
        {
            return;
        }
        idxBet = idx;
        SelectButton();
    }

    public void ButtonRankClickListener()
    {
        UILayerController.Instance.ShowLoading();
        SendRequest.SendRankMiniGame(ESGameCode.DaQuy, WebServiceCode.Code.GetRankDaQuy);
    }

    public void ButtonHistoryClickListener()
    {
        UILayerController.Instance.ShowLoading();
        ((LHistoryLuckySpin)UILayerController.Instance.ShowLayer(UILayerKey.LHistoryLuckySpin)).Init(ESGameCode.DaQuy);
    }

    public void ButtonCloseClickListener()
    {
        if (spinning)
        {
            LPopup.OpenPopupTop("THÔNG BÁO", "Vui lòng đợi lượt quay kết thúc!");
            return;
        }
        Close();
    }

    private void OnWebServiceResponse(WebServiceCode.Code code, WebServiceStatus.Status status, string data, string baseData)
    {
        if (code != WebServiceCode.Code.DaQuyGame)
        {
            return;
        }

        if (status == WebServiceStatus.Status.OK)
        {
            MGameDaQuyItem res = JsonUtility.FromJson<MGameDaQuyItem>(data);
            // Without gems no round was played; only the message is shown.
            if (string.IsNullOrEmpty(res.diamond_mobile))
            {
                ShowStatus(res.msg);
                btPlay.interactable = true;
                return;
            }
            mData = res;
            lastUpdateMoney = DateTime.Now;
            // Trừ tiền cược ngay; số dư của server thay vào sau khi quay xong.
            Database.Instance.UpdateUserCoin(Database.Instance.UserInfo().coin - mData.soTienCuoc, true);
            StartCoroutine(ShowResult());
        }
        else
        {
            btPlay.interactable = true;
        }
    }

    private IEnumerator ShowResult()
    {
        spinning = true;
        List<int> items = mData.GetItems();
        // Lật từng ô một.
        for (int i = 0; i < imgItems.Count && i < items.Count; i++)
        {
            if (items[i] >= 0 && items[i] < sprItems.Length)
            {
                imgItems[i].sprite = sprItems[items[i]];
            }
            yield return new WaitForSeconds(0.15f);
        }

        foreach (int line in mData.GetLines())
        {
            if (line >= 1 && line <= gLines.Count)
            {
                gLines[line - 1].SetActive(true);
            }
        }

        if (mData.is_jackpot)
        {
            jackPot = Jackpot.Create(transJackpot);
            jackPot.InitJackPot(mData.moneyAdd, canvas.sortingOrder);
        }
        else
        {
            string msg = mData.msg;
            if (mData.moneyAdd > 0)
            {
                msg += ": " + Common.ConvertStringMoney(mData.moneyAdd);
            }
            ShowStatus(msg);
        }

        if (Database.Instance.CanUpdateMoney(lastUpdateMoney))
        {
            Database.Instance.UpdateUserCoin(mData.GetUserMoney());
        }
        mGameData.datas[idxLastBet].jackpot = mData.GetJackPostMoney();
        UpdateJackpot();

        spinning = false;
        btPlay.interactable = true;
    }

    private void SelectButton()
    {
        for (int i = 0; i < imgButtonBet.Count; i++)
        {
            imgButtonBet[i].image.sprite = sprButton[i == idxBet ? 1 : 0];
            txtButtonBet[i].color = i == idxBet ? Color.white : Color.black;
        }
        UpdateJackpot();
    }

    private void UpdateJackpot()
    {
        txtHu.UpdateNumber(mGameData.datas[idxBet].jackpot);
    }

    private void ShowStatus(string msg)
    {
        txtStatus.text = msg;
        gStatus.SetActive(true);
    }
}
