using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What the web-service spin mini games (Vòng quay may mắn, Đá quý) share: the stake buttons, the
/// jackpot and status display, the rank, history and close buttons and the play answer's
/// handling. Each game sends its own play request, reads its own answer and shows its own round.
/// </summary>
public abstract class LGameMiniSpin : UILayer
{
    [Space(20)]
    public XOTextValueChange txtHu;
    public Text txtStatus;
    public GameObject gStatus;
    public Button btPlay;
    public List<Button> imgButtonBet;
    public List<Text> txtButtonBet;
    public Sprite[] sprButton;

    protected int idxBet;
    /// <summary>
    /// The stake the pending spin was sent with, so its jackpot row is the one updated.
    /// </summary>
    protected int idxLastBet;
    protected List<int> bet = new List<int>();

    protected MGameMiniData mGameData;
    protected DateTime lastUpdateMoney;
    protected bool spinning;

    protected abstract ESGameCode GameCode { get; }
    protected abstract WebServiceCode.Code PlayCode { get; }
    protected abstract WebServiceCode.Code RankCode { get; }

    /// <summary>
    /// Reads an OK answer to the play request and starts the round (StartRound), or shows why
    /// none was played (ShowRefused).
    /// </summary>
    protected abstract void OnPlayResponse(string data);

    public override void ShowLayer()
    {
        base.ShowLayer();
        WebServiceController.Instance.OnWebServiceResponse += OnWebServiceResponse;
    }

    public override void HideLayer()
    {
        base.HideLayer();
        WebServiceController.Instance.OnWebServiceResponse -= OnWebServiceResponse;
    }

    public virtual void Init(MGameMiniData mData)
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
        SelectButton();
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
        SendRequest.SendRankMiniGame(GameCode, RankCode);
    }

    public void ButtonHistoryClickListener()
    {
        UILayerController.Instance.ShowLoading();
        ((LHistoryLuckySpin)UILayerController.Instance.ShowLayer(UILayerKey.LHistoryLuckySpin)).Init(GameCode);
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
        if (code != PlayCode)
        {
            return;
        }

        if (status == WebServiceStatus.Status.OK)
        {
            OnPlayResponse(data);
        }
        else
        {
            btPlay.interactable = true;
        }
    }

    /// <summary>
    /// The answer played no round: only its message is shown.
    /// </summary>
    protected void ShowRefused(string msg)
    {
        ShowStatus(msg);
        btPlay.interactable = true;
    }

    protected void StartRound(int soTienCuoc, IEnumerator showRound)
    {
        lastUpdateMoney = DateTime.Now;
        // Trừ tiền cược ngay; số dư của server thay vào sau khi quay xong.
        Database.Instance.UpdateUserCoin(Database.Instance.UserInfo().coin - soTienCuoc, true);
        StartCoroutine(showRound);
    }

    /// <summary>
    /// After the round is shown: the server's balance, the played stake's jackpot, play again.
    /// </summary>
    protected void EndRound(Func<double> userMoney, Func<double> jackpot)
    {
        if (Database.Instance.CanUpdateMoney(lastUpdateMoney))
        {
            Database.Instance.UpdateUserCoin(userMoney());
        }
        mGameData.datas[idxLastBet].jackpot = jackpot();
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

    protected void ShowStatus(string msg)
    {
        txtStatus.text = msg;
        gStatus.SetActive(true);
    }
}
