/*
 * A high-low card mini-game layer. Play starts a round with request type 3. The player then
 * guesses up (1) or down (0), or collects (2), and the countdown also collects automatically when
 * it finishes. Each reply's resultIndex drives status between GAMEOVER and PLAYING, records drawn
 * cards in ids and refreshes the labels through LoadGameUI. LoadEvent and UpdateJackpot show the
 * current stake's jackpot from shared top-jackpot data, times any bonus multiplier.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LGameCaoThap : UILayer
{

    public enum StatusGame
    {
        THAP,
        CAO,
        ANNON,
        BATDAU,
        GAMEOVER,
        PLAYING
    }

    [Space(20)]
    public XOCountDown xoCountDown;
    public XOTextValueChange txtHu;
    public Text txtCuaTren, txtCuaDuoi;
    public Text txtBet, txtHistory, txtBonus;
    public GameObject gBonus;
    public GameObject btPlay;
    public Button btAnNon;
    public Button btUp, btDown;
    public Transform transJackpot;
    public List<Button> imgButtonBet;
    public List<Text> txtButtonBet;
    public Sprite[] sprButton;
    /// <summary>
    /// One marker is switched on for each drawn card id of 49 or more. All markers turn off when
    /// the game is over.
    /// </summary>
    public List<GameObject> listAts;
    public CardGameCaoThap cards;
    /// <summary>
    /// Drawn card ids, newest first. The first card of a round is not added, so the collect button
    /// stays disabled until after the first guess.
    /// </summary>
    List<int> ids;
    /// <summary>
    /// Replaced on the first Init by the middle stake index.
    /// </summary>
    int idxBet = 2;
    int idxLastBet = 2;
    List<int> bet = new List<int>();
    MGameMiniData mGameMiniData;
    MGameCaoThapItem mData;
    StatusGame status = StatusGame.GAMEOVER;

    public GameObject gNoti;
    public Text txtNoti;
    Jackpot jackPot;

    int multiXHu;

    public override void ShowLayer()
    {
        base.ShowLayer();
        WebServiceController.Instance.OnWebServiceResponse += OnWebServiceResponse;
        xoCountDown.OnCountDownComplete += OnCountDownComplete;
    }

    public override void HideLayer()
    {
        base.HideLayer();
        xoCountDown.OnCountDownComplete -= OnCountDownComplete;
        WebServiceController.Instance.OnWebServiceResponse -= OnWebServiceResponse;
        txtHu.SetNumber(0);
    }

    void OnCountDownComplete()
    {
        SendRequest.SendGameCaoThapData(bet[idxBet], 2);
    }

    public void ButtonUpClickListener()
    {
        if (status == StatusGame.GAMEOVER)
        {
            return;
        }
        // Locks the guess buttons until the reply arrives, which blocks duplicate requests.
        DisableButton(false);
        cards.SetWait();
        SendRequest.SendGameCaoThapData(bet[idxBet], 1);
        //Card Cao btn click
    }

    public void ButtonDownClickListener()
    {
        if (status == StatusGame.GAMEOVER)
        {
            return;
        }
        DisableButton(false);
        cards.SetWait();
        SendRequest.SendGameCaoThapData(bet[idxBet], 0);
        //Card Thap btn click

    }

    /// <summary>
    /// A round can start only from GAMEOVER. It hides play, locks the stake buttons and sends type
    /// 3.
    /// </summary>
    public void ButtonPlayClickListener()
    {
        if (status != StatusGame.GAMEOVER)
        {
            return;
        }
        cards.LoadCard(53);
        btPlay.gameObject.SetActive(false);
        imgButtonBet.ForEach(a => { a.enabled = false; });
        cards.SetWait();
        SendRequest.SendGameCaoThapData(bet[idxBet], 3);

        // btn play click
    }

    public void ButtonAnNonClickListener()
    {
        // Collecting is allowed only during a round.
        if (status != StatusGame.PLAYING)
        {
            return;
        }
        DisableButton(false);
        cards.SetWait();
        SendRequest.SendGameCaoThapData(bet[idxBet], 2);
        // an non
    }

    public void ButtonBetClickListener(int idx)
    {
        idxBet = idx;
        SelectButton();
        // Refreshes the labels and jackpot for the new stake.
        LoadGameUI();
    }

    public void ButtonRankClickListener()
    {
        UILayerController.Instance.ShowLoading();
        SendRequest.SendRankMiniGame(ESGameCode.UpAndDown, WebServiceCode.Code.GetRankCaoThap);
    }

    public void ButtonHistoryClickListener()
    {
        UILayerController.Instance.ShowLoading();
        ((LHistoryLuckySpin)UILayerController.Instance.ShowLayer(UILayerKey.LHistoryLuckySpin)).Init(ESGameCode.UpAndDown);
    }

    public void ButtonTutClickListener()
    {
        Common.ShowWebView("http://play.example/vi/Home/GuideGame/3", "CAO THẤP");
    }

    void OnWebServiceResponse(WebServiceCode.Code code, WebServiceStatus.Status status, string data, string baseData)
    {
        switch (code)
        {
            case WebServiceCode.Code.GameCaoThap:
                if (status == WebServiceStatus.Status.OK)
                {
                    mData = JsonUtility.FromJson<MGameCaoThapItem>(data);
                    // Every OK reply updates the current stake's stored jackpot before its result
                    // is handled.
                    mGameMiniData.datas[idxBet].jackpot = mData.GetMoneyJackPot();
                    switch (mData.resultIndex)
                    {
                        case 1:
                            // The first reply of a round moves to PLAYING and updates the coin
                            // balance. Later replies record the newly drawn card instead.
                            if (this.status == StatusGame.GAMEOVER)
                            {
                                this.status = StatusGame.PLAYING;
                                XODebug.LogError("mData.GetUserMoney() " + mData.GetUserMoney());
                                Database.Instance.UpdateUserCoin(mData.GetUserMoney());
                            }
                            else
                            {
                                ids.Insert(0, mData.value_a);
                                SetAt(mData.value_a);
                            }

                            // Each successful draw restarts the countdown from the reply's
                            // timeLeft.
                            InitCountDown();
                            cards.Init(mData.value_a);

                            break;
                        case 2:
                            this.status = StatusGame.GAMEOVER;
                            Database.Instance.UpdateUserCoin(mData.GetUserMoney());
                            LoadGameUI();
                            break;
                        // Result 0 ends the round and also shows the reply's resultDes text.
                        case 0:
                            this.status = StatusGame.GAMEOVER;
                            LoadGameUI();
                            SetStatus();
                            break;
                        case -1:
                            this.status = StatusGame.GAMEOVER;
                            if (mData != null)
                            {
                                cards.Init(mData.value_a);
                            }
                            break;
                    }
                }
                else
                {
                    // A failure during a round re-enables the buttons so the move can be retried.
                    // Otherwise the layer resets to GAMEOVER.
                    if (this.status == StatusGame.PLAYING)
                    {
                        DisableButton(true);
                    }
                    else
                    {
                        this.status = StatusGame.GAMEOVER;
                        LoadGameUI();
                    }

                }
                break;
            case WebServiceCode.Code.GetTopJackpot:
                if (status == WebServiceStatus.Status.OK)
                {
                    LoadEvent();

                }
                break;
        }
    }

    /// <summary>
    /// Resets the card history and the multiplier, then builds the stake buttons once, as in the
    /// first Init. It always finishes in GAMEOVER with the stake buttons unlocked.
    /// </summary>
    public void Init(MGameMiniData mData)
    {
        mGameMiniData = mData;
        ids = new List<int>();
        multiXHu = 1;
        if (bet == null || bet.Count <= 0)
        {
            for (int i = 0; i < mData.datas.Count; i++)
            {
                bet.Add(mData.datas[i].money_bet);
            }
            int count = bet.Count;
            int offset = imgButtonBet.Count - count;
            // With more stakes than slots the offset is clamped to 0, and then imgButtonBet[offset
            // + i] still needs a slot for each stake.
            if (offset < 0)
            {
                offset = 0;
            }
            else
            {
                // The visible buttons are centred among the slots. For example, 5 buttons and 3
                // stakes give offset = 1, so the stakes take the positions of slots 1 to 3.
                offset = (int)Math.Floor((double)offset / 2);
            }
            for (int i = 0; i < txtButtonBet.Count; i++)
            {
                if (i < count)
                {
                    imgButtonBet[i].gameObject.SetActive(true);
                    // Button i copies the position of slot offset+i, which is not moved until a later
                    // iteration. The ascending order therefore reads each position before it is
                    // overwritten.
                    imgButtonBet[i].transform.localPosition = imgButtonBet[offset + i].transform.localPosition;
                    txtButtonBet[i].text = Common.ConvertSubMoneyString(double.Parse(bet[i].ToString()), 3);
                }
                else
                {
                    imgButtonBet[i].gameObject.SetActive(false);
                }
            }
            // The middle stake is selected first, for example 3 stakes give index 1.
            idxBet = (int)(Math.Floor((double)count / 2));
        }
        status = StatusGame.GAMEOVER;
        LoadGameUI();
        SelectButton();
        cards.LoadCard(53);
        gNoti.SetActive(false);
        imgButtonBet.ForEach(a => { a.enabled = true; });
    }

    /// <summary>
    /// Coroutine that waits 0.22 seconds, then shows resultDes. numA of 3 plays the jackpot effect
    /// and bigWin of 1 plays the big-win effect, so both can play. Each of those effects also
    /// updates the coin balance before the labels refresh.
    /// </summary>
    public IEnumerator LatBaiComplete()
    {
        yield return new WaitForSeconds(0.22f);
        SetStatus();
        if (mData.numA == 3)
        {
            BigWin(mData.moneyJackpot, 1);
            Database.Instance.UpdateUserCoin(mData.GetUserMoney());
        }
        if (mData.bigWin == 1)
        {
            BigWin(mData.moneyBigWin, 0);
            Database.Instance.UpdateUserCoin(mData.GetUserMoney());
        }
        LoadGameUI();
    }

    void LoadGameUI()
    {
        UpdateJackpot();
        cards.SetIdle();
        // Game over clears the labels, markers and history. It resets the countdown to 120 without
        // starting it, locks the guess buttons and brings back play and the stake buttons.
        if (status == StatusGame.GAMEOVER)
        {
            txtBet.text = "" + 0;
            txtCuaDuoi.text = "" + 0;
            txtCuaTren.text = "" + 0;
            txtHistory.text = "";
            xoCountDown.Init(120);
            listAts.ForEach(a => { a.SetActive(false); });
            ids.Clear();
            DisableButton(false);
            btPlay.gameObject.SetActive(true);
            imgButtonBet.ForEach(a => { a.enabled = true; });
        }
        else
        {
            // During a round the amounts come from the last reply and the guess buttons unlock.
            txtBet.text = mData.moneyAdd;
            txtCuaTren.text = mData.moneyHigh;
            txtCuaDuoi.text = mData.moneyLow;
            txtHistory.text = Common.GetStringCardIdCaoThap(ids);
            DisableButton(true);
        }
    }

    void SetAt(int id)
    {
        // Ids of 49 or more light the next unused marker in list order.
        if (id >= 49)
        {
            listAts.Where(a => !a.activeSelf).FirstOrDefault().SetActive(true);
        }
    }

    /// <summary>
    /// idx 0 plays the big-win effect, and any other value plays the jackpot effect.
    /// </summary>
    void BigWin(string money, int idx)
    {
        jackPot = Jackpot.Create(transJackpot);
        if (idx == 0)
        {
            jackPot.InitBigWin(money, canvas.sortingOrder);
        }
        else
        {
            jackPot.InitJackPot(money, canvas.sortingOrder);
        }
    }

    void SetStatus()
    {
        txtNoti.text = mData.resultDes;
        gNoti.SetActive(true);
    }

    /// <summary>
    /// true unlocks up and down. Collect also needs at least one recorded card.
    /// </summary>
    void DisableButton(bool isOk)
    {
        btAnNon.interactable = (ids.Count > 0) && isOk;
        btDown.interactable = isOk;
        btUp.interactable = isOk;
    }

    void InitCountDown()
    {
        // The countdown starts one below the reply's timeLeft, for example 30 starts it at 29.
        xoCountDown.Init(mData.timeLeft - 1);
        xoCountDown.StartCountDown();
    }

    void SelectButton()
    {
        imgButtonBet.ForEach(a => { a.image.sprite = sprButton[0]; });
        imgButtonBet[idxBet].image.sprite = sprButton[1];
        txtButtonBet.ForEach(a => { a.color = Color.black; });
        txtButtonBet[idxBet].color = Color.white;
        LoadEvent();
    }

    /// <summary>
    /// Same merge as in the other mini-game but for game id 3: entries are matched to stakes by
    /// RoomBet, and the current stake's Multiple above 1 shows the bonus.
    /// </summary>
    public void LoadEvent()
    {
        WSTopJackpot dataTop = MenuTopJackpot.Instance.top;
        if (dataTop != null && dataTop.data != null)
        {
            List<WSTopJackpotItem> data = dataTop.GetDataByIdGame((int)ESCategory.TableGames, 3);
            WSTopJackpotItem itemMultip = null;
            foreach (var itemData in data)
            {
                int idx = bet.IndexOf(itemData.RoomBet);
                if (idx >= 0)
                {
                    mGameMiniData.datas[idx].jackpot = itemData.Amount;
                    if (idx == idxBet)
                    {
                        itemMultip = itemData;
                    }
                }
            }
            if (itemMultip != null && itemMultip.Multiple > 1)
            {
                if (!gBonus.activeSelf || multiXHu != itemMultip.Multiple)
                {
                    multiXHu = itemMultip.Multiple;
                    gBonus.SetActive(true);
                    txtBonus.gameObject.SetActive(true);
                    txtBonus.text = "X" + itemMultip.Multiple;
                }
                UpdateJackpot();
                return;
            }
        }

        multiXHu = 1;
        gBonus.SetActive(false);
        txtBonus.gameObject.SetActive(false);
        UpdateJackpot();
    }
    public void UpdateJackpot()
    {
        // The displayed value is the stored jackpot of the selected stake times multiXHu.
        txtHu.UpdateNumber(mGameMiniData.datas[idxBet].jackpot * multiXHu);
    }
}
