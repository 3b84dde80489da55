using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Vòng quay may mắn: one spin request per press at the chosen stake; the wheel turns to the slot
/// the server picked, then shows the message and the new balance and jackpot.
/// </summary>
public class LGameLuckySpin : UILayer
{
    [Space(20)]
    public XOTextValueChange txtHu;
    public Text txtStatus;
    public GameObject gStatus;
    public Transform transWheel;
    public Button btPlay;
    public List<Button> imgButtonBet;
    public List<Text> txtButtonBet;
    public Sprite[] sprButton;

    /// <summary>
    /// Số ô trên vòng quay; MLuckySpinData.GetResultIdx gives 0-9.
    /// </summary>
    public int numberSlot = 10;
    public float timeSpin = 3f;

    private int idxBet;
    /// <summary>
    /// The stake the pending spin was sent with, so its jackpot row is the one updated.
    /// </summary>
    private int idxLastBet;
    private List<int> bet = new List<int>();

    private MGameMiniData mGameData;
    private MLuckySpinData mData;
    private DateTime lastUpdateMoney;
    private bool spinning;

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
        SelectButton();
    }

    public void ButtonPlayClickListener()
    {
        btPlay.interactable = false;
        gStatus.SetActive(false);
        idxLastBet = idxBet;
        SendRequest.SendLuckySpinRequest(bet[idxBet]);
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
        SendRequest.SendRankMiniGame(ESGameCode.LuckySpin, WebServiceCode.Code.GetRankVQMM);
    }

    public void ButtonHistoryClickListener()
    {
        UILayerController.Instance.ShowLoading();
        ((LHistoryLuckySpin)UILayerController.Instance.ShowLayer(UILayerKey.LHistoryLuckySpin)).Init(ESGameCode.LuckySpin);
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
        if (code != WebServiceCode.Code.LuckySpin)
        {
            return;
        }

        if (status == WebServiceStatus.Status.OK)
        {
            MLuckySpinData res = JsonUtility.FromJson<MLuckySpinData>(data);
            // Without a wheel slot no spin happened; only the message is shown.
            if (res.GetResultIdx() < 0)
            {
                ShowStatus(res.msg);
                btPlay.interactable = true;
                return;
            }
            mData = res;
            lastUpdateMoney = DateTime.Now;
            // Trừ tiền cược ngay; số dư của server thay vào sau khi quay xong.
            Database.Instance.UpdateUserCoin(Database.Instance.UserInfo().coin - mData.soTienCuoc, true);
            StartCoroutine(Spin(mData.GetResultIdx()));
        }
        else
        {
            btPlay.interactable = true;
        }
    }

    private IEnumerator Spin(int slot)
    {
        spinning = true;
        float start = transWheel.localEulerAngles.z % 360f;
        // Năm vòng rồi dừng ở ô trúng, ô 0 ở trên cùng.
        float end = 360f * 5 + slot * (360f / numberSlot);
        float time = 0f;
        while (time < timeSpin)
        {
            time += Time.deltaTime;
            float t = Mathf.Clamp01(time / timeSpin);
            // Chậm dần về cuối.
            float angle = Mathf.Lerp(start, end, 1f - (1f - t) * (1f - t));
            transWheel.localEulerAngles = new Vector3(0f, 0f, angle);
            yield return null;
        }

        string msg = mData.msg;
        if (!string.IsNullOrEmpty(mData.moneyAdd) && mData.moneyAdd != "0")
        {
            msg += ": " + mData.moneyAdd;
        }
        ShowStatus(msg);

        if (Database.Instance.CanUpdateMoney(lastUpdateMoney))
        {
            Database.Instance.UpdateUserCoin(mData.GetUserMoney());
        }
        mGameData.datas[idxLastBet].jackpot = mData.GetJackpot();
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
