/*
 * Runs a betting panel with two gates, one per bet side. Gate 0 feeds the Xiu input and any other
 * gate feeds the Tai input; the panel follows the round state held in an ESTaiXiu model. Init
 * receives the model, draws history, event icon and the player's own bets, then UpdateGame
 * switches on gameState ("waiting", "betting", "refun", "gameOver"). While shown, the layer
 * listens to WebServiceController replies, and OnWebServiceResponse routes each code to handlers
 * that refresh labels, apply a confirmed bet or refund to the local coin balance, or open detail
 * layers. At gameOver the WaitShowResult coroutine rolls the dice, offers an optional reveal by
 * dragging a cover, then plays win effects and redraws history; ClearUI resets the panel for the
 * next round and on hide.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class LGameTaiXiu : UILayer
{
    [Header("--------------------------------------------------")]

    [Space(40)]
    public UITaiXiuDice uiDice;
    [Space(10)]
    public UITaiXiuChat uiChat;
    [Space(10)]
    public XOTaiXiuKeyboard xoKeyboard;
    [Space(10)]
    public XOCountDown xoCountDown;
    public XOCountDown xoCountDownNan;
    [Space(10)]
    public DragGameMiniEvent dragBatUp;
    [Space(10)]
    public TextDegree uiTDResult;
    public TextDegree uiTDRefundTai;
    public TextDegree uiTDRefundXiu;
    [Space(10)]
    public Image imgNan;
    [Space(10)]
    public Image imgEvent;
    [Space(10)]
    public Text txtTaiInput;
    public Text txtXiuInput;
    [Space(10)]
    public Text txtId;
    public Text txtTaiMoney;
    public Text txtTaiMoneyMe;
    public Text txtTaiPlayer;
    public Text txtXiuMoney;
    public Text txtXiuMoneyMe;
    public Text txtXiuPlayer;
    public Text txtNotify;
    public Text txtNotifySpecial;
    [Space(10)]
    public GameObject gCountDownNan;
    public GameObject gGateSelected;
    public GameObject gNotify;
    public GameObject gNotifySpecial;
    public GameObject gNanContent;
    public GameObject gBatUp;
    public GameObject gEffectWin;
    [Space(10)]
    public List<Image> imgHistories;
    public List<Image> imgIconGates;
    [Space(10)]
    public List<Animator> animGates;
    [Space(10)]
    public Animation animResultGameOver;
    [Space(10)]
    public Sprite[] sprDots;
    public Sprite[] sprGates;
    public Sprite[] sprNans;
    [Space(10)]
    public Vector2[] posGates;
    public Vector2 posAutoMoveBatUp;
    public float rangeBatUp;

    /// <summary>
    /// Round model set by Init; nearly every handler reads it, so Init must run before any button
    /// or server reply reaches this layer.
    /// </summary>
    private ESTaiXiu esTaiXiu;

    private string chatData = string.Empty;

    /// <summary>
    /// Selected gate: 0 means Xiu, any other value Tai; it picks the highlight position, the
    /// keyboard's target text and which bet request is sent.
    /// </summary>
    private int currentGate;

    private bool isBeted;

    private int countChat;

    /// <summary>
    /// Amount of the last bet sent, held until the server confirms so HandleBet can add it to the
    /// gate total and deduct it from the coin balance.
    /// </summary>
    private int moneyJustBet;
    /// <summary>
    /// Pending user info; UpdateUserInfo pushes it to Database only when CanUpdateMoney accepts its
    /// lastTimeUpdate, and drops it either way.
    /// </summary>
    public UserPlayingInfo userInfoCache;
    /// <summary>
    /// Reply to GetTaiXiuResult: refunds are applied when it arrives, and its win amount is read at
    /// the end of WaitShowResult.
    /// </summary>
    private ESTaiXiuWebResult esResult;

    public override void StartLayer()
    {
        base.StartLayer();

        xoKeyboard.lTaiXiu = this;
    }

    public override void ShowLayer()
    {
        base.ShowLayer();

        // Subscribing here and unsubscribing in BeforeHideLayer keeps the handler live only while
        // the panel is shown; each ShowLayer needs a matching hide, or replies keep arriving at a
        // hidden layer.
        WebServiceController.Instance.OnWebServiceResponse += OnWebServiceResponse;
    }

    public override void BeforeHideLayer()
    {
        base.BeforeHideLayer();

        MenuMiniGame.Instance.isTaiXiuOpened = false;
        MenuMiniGame.Instance.UpdateStatusTaiXiu();

        WebServiceController.Instance.OnWebServiceResponse -= OnWebServiceResponse;
    }

    public override void HideLayer()
    {
        base.HideLayer();

        // Cached user info is flushed before ClearUI wipes the round display.
        UpdateUserInfo();
        ClearUI();
    }

    public void ButtonCloseClickListener()
    {
        Close();
    }

    public void ButtonChatClickListener()
    {
        if (uiChat.gameObject.activeSelf)
        {
            uiChat.Hide();
        }
        else
        {
            uiChat.Show();
        }
    }

    public void ButtonStatisticClickListener()
    {
        // The loading indicator stays up until the matching case in OnWebServiceResponse hides it.
        UILayerController.Instance.ShowLoading();

        SendRequest.SendGetTaiXiuStatistic();
    }

    public void ButtonRankClickListener()
    {
        UILayerController.Instance.ShowLoading();

        SendRequest.SendRankMiniGame(
            ESGameCode.TaiXiu,
            WebServiceCode.Code.GetRankTaiXiu
        );
    }

    public void ButtonHelpClickListener()
    {
        Common.ShowWebView("http://guide.example/vi/Home/GuideGame/2", "TÀI XỈU");
    }

    public void ButtonHistoryClickListener()
    {
        UILayerController.Instance.ShowLoading();

        SendRequest.SendHistoryMiniGame(
            1,
            Common.ConvertIdGame(ESGameCode.TaiXiu),
            10,
            WebServiceCode.Code.GetTaiXiuMyHistory
        );
    }

    /// <summary>
    /// Confirms the keyboard amount as a bet. "waiting", "refun" and "gameOver" are rejected with a
    /// notice; any other state, "betting" included, asks Database.CanBet, where a null or empty
    /// reply means the bet may go out.
    /// </summary>
    public void ButtonDongYClickListener()
    {
        switch (esTaiXiu.gameState)
        {
            case "waiting":
                {
                    ShowNotify("Chưa bắt đầu phiên mới");

                    break;
                }
            case "refun":
            case "gameOver":
                {
                    ShowNotify("Đã hết thời gian đặt cửa");

                    break;
                }
            default:
                {
                    string betError = Database.Instance.CanBet(xoKeyboard.otherNum);

                    if (string.IsNullOrEmpty(betError))
                    {
                        SendTaiXiuBetRequest();

                        // The keyboard is cleared only after SendTaiXiuBetRequest has copied
                        // otherNum into moneyJustBet and the request.
                        xoKeyboard.ButtonHuyBoClickListener();
                    }
                    else
                    {
                        ShowNotify(betError);
                    }

                    break;
                }
        }
    }

    public void ButtonGateClickListener(int gate)
    {
        currentGate = gate;

        gGateSelected.transform.localPosition = posGates[currentGate];

        // Keyboard digits go to the Xiu label for gate 0 and to the Tai label otherwise.
        xoKeyboard.SetTextView(currentGate == 0 ? txtXiuInput : txtTaiInput);
    }

    public void ButtonGameInfoClickListener(int index)
    {
        UILayerController.Instance.ShowLoading();

        // Asks for the first page, 10 rows, of the details of the history entry behind the tapped
        // dot.
        SendRequest.SendGetTaiXiuDetail(
            esTaiXiu.histories[index].id,
            1,
            10
        );
    }

    public void ButtonNanClickListener()
    {
        // The flag is read when WaitShowResult starts, so toggling mid-reveal changes only the
        // icon, or hides the reveal content when switched off.
        esTaiXiu.isNan = !esTaiXiu.isNan;

        UpdateButtonNan();
    }

    public void ButtonEventClickListener()
    {
        Common.ShowWebView(esTaiXiu.txEvent.UrlEventTX, esTaiXiu.txEvent.NameEventTX);
    }

    private void OnWebServiceResponse(WebServiceCode.Code code, WebServiceStatus.Status status, string data, string baseData)
    {
        switch (code)
        {
            // A state change redraws the whole round, and a switch into gameOver also appends the
            // round to history; without a state change, betting only refreshes totals and runs the
            // player-count check.
            case WebServiceCode.Code.GetTaiXiuCountDown:
                {
                    if (status == WebServiceStatus.Status.OK)
                    {
                        if (esTaiXiu.isJustChangeState)
                        {
                            UpdateGame();

                            if (esTaiXiu.gameState == "gameOver")
                            {
                                // The coroutine started by UpdateGame reaches LoadHistory only
                                // after its first yield, so the redraw already includes the entry
                                // added here.
                                esTaiXiu.AddHistory();
                            }
                        }
                        else if (esTaiXiu.gameState == "betting")
                        {
                            UpdateGameInfo(true);
                        }
                    }

                    break;
                }
            case WebServiceCode.Code.GetTaiXiuYourBid:
                {
                    if (status == WebServiceStatus.Status.OK)
                    {
                        UpdateMeBet();
                    }

                    break;
                }
            case WebServiceCode.Code.BetTaiXiuTai:
            case WebServiceCode.Code.BetTaiXiuXiu:
                {
                    UILayerController.Instance.HideLoading();

                    if (status == WebServiceStatus.Status.OK)
                    {
                        // A transport OK can still carry a refusal: response.status false shows
                        // the server's failed text, and the bet is not counted.
                        WSPeldaTorBaseResponse response = JsonUtility.FromJson<WSPeldaTorBaseResponse>(data);

                        if (response.status)
                        {
                            HandleBet();
                        }
                        else
                        {
                            ShowNotify(response.failed);
                        }
                    }
                    else
                    {
                        ShowNotify("Lỗi khi đặt cược");
                    }

                    break;
                }
            case WebServiceCode.Code.GetTaiXiuResult:
                {
                    UILayerController.Instance.HideLoading();

                    if (status == WebServiceStatus.Status.OK)
                    {
                        // Refunds are credited as soon as the result arrives; the win amount waits
                        // until the reveal finishes.
                        esResult = JsonUtility.FromJson<ESTaiXiuWebResult>(data);

                        HandleRefundCoin(esResult.refundBido, esResult.refundBidu);
                    }

                    break;
                }
            case WebServiceCode.Code.GetTaiXiuStatistic:
                {
                    UILayerController.Instance.HideLoading();

                    if (status == WebServiceStatus.Status.OK)
                    {
                        List<ESTaiXiuWebStatisticItem> statistics = LitJson.JsonMapper.ToObject<List<ESTaiXiuWebStatisticItem>>(data);

                        ((LTaiXiuStatistic)UILayerController.Instance.ShowLayer(UILayerKey.LTaiXiuStatistic)).Init(statistics);
                    }

                    break;
                }
            case WebServiceCode.Code.GetTaiXiuDetail:
                {
                    // While the detail layer already exists, this reply is not handled here.
                    if (!UILayerController.Instance.IsLayerExisted(UILayerKey.LTaiXiuGameInfo))
                    {
                        UILayerController.Instance.HideLoading();

                        if (status == WebServiceStatus.Status.OK)
                        {
                            ESTaiXiuWebDetail esDetail = JsonUtility.FromJson<ESTaiXiuWebDetail>(data);

                            ((LTaiXiuGameInfo)UILayerController.Instance.ShowLayer(UILayerKey.LTaiXiuGameInfo)).Init(esTaiXiu, esDetail);
                        }
                    }

                    break;
                }
            case WebServiceCode.Code.GetTaiXiuMyHistory:
                {
                    // Same rule as GetTaiXiuDetail: the reply is handled here only when the
                    // bet-history layer is not already open.
                    if (!UILayerController.Instance.IsLayerExisted(UILayerKey.LTaiXiuBetInfo))
                    {
                        UILayerController.Instance.HideLoading();

                        if (status == WebServiceStatus.Status.OK)
                        {
                            ESTaiXiuWebMyHistory esMyHistory = JsonUtility.FromJson<ESTaiXiuWebMyHistory>(data);

                            ((LTaiXiuBetInfo)UILayerController.Instance.ShowLayer(UILayerKey.LTaiXiuBetInfo)).Init(esMyHistory);
                        }
                    }

                    break;
                }
        }
    }

    /// <summary>
    /// Order matters: history, event and own bets are drawn first, then UpdateGame applies the
    /// state and UpdateGameInfo writes the raw totals.
    /// </summary>
    public void Init(ESTaiXiu esTaiXiu)
    {
        this.esTaiXiu = esTaiXiu;

        LoadHistory();
        LoadEvent();

        xoKeyboard.SetTextView(currentGate == 0 ? txtXiuInput : txtTaiInput);

        // Any own-bet string other than "0" marks the player as having bet in this round.
        if (!esTaiXiu.taiMoneyMe.Equals("0") || !esTaiXiu.xiuMoneyMe.Equals("0"))
        {
            isBeted = true;

            UpdateMeBet();
        }

        UpdateGame();
        UpdateGameInfo(false);

        // UpdateGame's gameOver branch never calls UpdateCanKeo, so Init does it here, replacing
        // the raw totals just written with the matched ones.
        if(esTaiXiu.gameState == "gameOver")
        {
            UpdateCanKeo();
        }
    }

    /// <summary>
    /// Walks the images from last to first while reading histories from index 0. With 3 images,
    /// imgHistories[2] gets histories[0] and imgHistories[0] gets histories[2].
    /// </summary>
    private void LoadHistory()
    {
        int index = 0;

        for (int i = imgHistories.Count - 1; i >= 0; i--)
        {
            imgHistories[i].sprite = sprDots[esTaiXiu.histories[index].gate];

            index++;
        }
    }

    private void LoadEvent()
    {
        if (esTaiXiu.txEvent != null && esTaiXiu.txEvent.HasEventTX)
        {
            imgEvent.gameObject.SetActive(true);

            // The first download stores its sprite on the model, so later Init calls reuse it
            // instead of loading again.
            if (esTaiXiu.sprEventIcon == null)
            {
                StartCoroutine(Common.LoadImageFromURL(
                    imgEvent,
                    esTaiXiu.txEvent.ImageEventTX,
                    delegate
                    {
                        esTaiXiu.sprEventIcon = imgEvent.sprite;
                    }
                ));
            }
            else
            {
                imgEvent.sprite = esTaiXiu.sprEventIcon;
                imgEvent.color = new Color(1, 1, 1, 1);
            }
        }
        else
        {
            imgEvent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// "waiting" wipes the panel and shows a zeroed countdown; "betting" restores the gate
    /// highlight and input target and counts down from GetCountDown; "refun" zeroes the inputs and
    /// matches totals; "gameOver" clears isBeted and starts the reveal.
    /// </summary>
    private void UpdateGame()
    {
        switch (esTaiXiu.gameState)
        {
            case "waiting":
                {
                    ShowNotify("Bắt đầu phiên mới");

                    ClearUI();

                    xoCountDown.gameObject.SetActive(true);
                    xoCountDown.Init(0);

                    break;
                }
            case "betting":
                {
                    xoKeyboard.SetTextView(currentGate == 0 ? txtXiuInput : txtTaiInput);

                    gGateSelected.transform.localPosition = posGates[currentGate];

                    xoCountDown.gameObject.SetActive(true);
                    xoCountDown.Init(esTaiXiu.GetCountDown());
                    xoCountDown.StartCountDown();

                    UpdateGameInfo(false);

                    break;
                }
            case "refun":
                {
                    ShowNotify("Trả tiền cân kèo");

                    txtTaiInput.text = "0";
                    txtXiuInput.text = "0";
                    UpdateCanKeo();
                    break;
                }
            case "gameOver":
                {
                    isBeted = false;

                    // The reveal, and hiding the main countdown, happen only when point is
                    // positive.
                    if (esTaiXiu.point > 0)
                    {
                        xoCountDown.gameObject.SetActive(false);
                        StartCoroutine(WaitShowResult(esTaiXiu.GetCountDown()));
                    }

                    break;
                }
        }
    }

    private void UpdateMeBet()
    {
        // Null, empty or "0" all show a blank label instead of a formatted zero.
        txtTaiMoneyMe.text = (string.IsNullOrEmpty(esTaiXiu.taiMoneyMe) || esTaiXiu.taiMoneyMe.Equals("0")) ? string.Empty : Common.ConvertStringMoney(esTaiXiu.taiMoneyMe);
        txtXiuMoneyMe.text = (string.IsNullOrEmpty(esTaiXiu.xiuMoneyMe) || esTaiXiu.xiuMoneyMe.Equals("0")) ? string.Empty : Common.ConvertStringMoney(esTaiXiu.xiuMoneyMe);
    }

    private void UpdateGameInfo(bool isCheckUser)
    {
        txtId.text = "#" + esTaiXiu.vanId;
        txtTaiMoney.text = Common.ConvertStringMoney(esTaiXiu.taiMoneyAll);
        txtXiuMoney.text = Common.ConvertStringMoney(esTaiXiu.xiuMoneyAll);
        txtTaiPlayer.text = esTaiXiu.taiPlayer;
        txtXiuPlayer.text = esTaiXiu.xiuPlayer;

        // Runs only from the countdown path, and only while the special notice is hidden, under 30
        // seconds remain, and the two player counts sum below 100. For example, 40 + 50 = 90 with
        // 20 seconds left shows it. Both counts must parse as integers.
        if (isCheckUser && !gNotifySpecial.activeSelf && esTaiXiu.GetCountDown() < 30 && int.Parse(esTaiXiu.taiPlayer) + int.Parse(esTaiXiu.xiuPlayer) < 100)
        {
            ShowNotifySpecial("Hiện tại đường truyền không ổn định nên một số lệnh đặt không được hệ thống ghi nhận. Vui lòng thử lại. Xin lỗi vì sự cố này!");
        }
    }

    /// <summary>
    /// Lowers the larger side total to the smaller one. With Tai 500 and Xiu 300, both labels show
    /// 300; equal totals stay unchanged.
    /// </summary>
    private void UpdateCanKeo()
    {
        int taiBeted = int.Parse(esTaiXiu.taiMoneyAll);
        int xiuBeted = int.Parse(esTaiXiu.xiuMoneyAll);

        if (taiBeted < xiuBeted)
        {
            xiuBeted = taiBeted;
        }
        else if (xiuBeted < taiBeted)
        {
            taiBeted = xiuBeted;
        }

        txtTaiMoney.text = Common.ConvertStringMoney(taiBeted);
        txtXiuMoney.text = Common.ConvertStringMoney(xiuBeted);
    }

    private void UpdateButtonNan()
    {
        imgNan.sprite = sprNans[esTaiXiu.isNan ? 0 : 1];

        // Turning reveal mode off also hides any reveal in progress, which ends the drag loop in
        // WaitShowResult.
        if(!esTaiXiu.isNan)
        {
            gNanContent.SetActive(false);
        }
    }

    private void UpdateUserInfo()
    {
        if (userInfoCache != null)
        {
            if (Database.Instance.CanUpdateMoney(userInfoCache.lastTimeUpdate))
            {
                Database.Instance.UpdateUserInfo(userInfoCache);
            }
            
            userInfoCache = null;
        }
    }

    private bool IsBatUpOutOfBound()
    {
        // Distance is measured from the local origin where the reveal places the cover. With range
        // 150, a cover at (120, 100) is about 156 away, so it counts as lifted.
        return Vector3.Distance(Vector3.zero, gBatUp.transform.localPosition) > rangeBatUp;
    }

    private IEnumerator WaitShowResult(float time)
    {
        // time is the remaining countdown. Above maxTimeForGameOver the round has just ended, so
        // the dice animate with a 1.7 s wait; otherwise they are shown at once with no wait.
        bool isPlayResult = time > esTaiXiu.maxTimeForGameOver;

        if (isPlayResult)
        {
            uiDice.Init(esTaiXiu.dice);
        }
        else
        {
            uiDice.Show(esTaiXiu.dice);
        }

        yield return new WaitForSeconds(isPlayResult ? 1.7f : 0);

        bool isNan = false;

        if (esTaiXiu.isNan)
        {
            float timeForEnd = 7;
            // Reserves 7 s for the closing phase plus the dice animation. With 20 s left and
            // animation: 20 - 7 - 1.7 = 11.3 s for dragging.
            float timeForNan = time - timeForEnd - (isPlayResult ? 1.7f : 0);

            // With 5 s or less there is no drag step, and the code falls through to the plain
            // result path.
            if (timeForNan > 5)
            {
                isNan = true;

                gBatUp.transform.localPosition = Vector3.zero;
                gNanContent.SetActive(true);

                uiDice.OnDiceDone();
                dragBatUp.isStop = false;

                // Counts down each frame. It exits when the reveal content is hidden, when time
                // runs out (the cover is locked and tweened aside), or when the player drags the
                // cover past rangeBatUp; the small countdown appears once under 5 s remain.
                while (true)
                {
                    timeForNan -= Time.deltaTime;

                    if (!gNanContent.activeSelf)
                    {
                        break;
                    }

                    if (timeForNan <= 0)
                    {
                        dragBatUp.isStop = true;

                        LeanTween.moveLocal(gBatUp.gameObject, posAutoMoveBatUp, 0.3f);
                        break;
                    }
                    else
                    {
                        if (timeForNan < 5 && !gCountDownNan.activeSelf)
                        {
                            gCountDownNan.SetActive(true);
                            xoCountDownNan.gameObject.SetActive(true);

                            xoCountDownNan.Init(timeForNan);
                            xoCountDownNan.StartCountDown();
                        }

                        if (IsBatUpOutOfBound())
                        {
                            break;
                        }
                    }

                    yield return null;
                }

                // The countdown may not have shown yet if the cover was lifted with more than 5 s
                // left.
                if (!gCountDownNan.activeSelf)
                {
                    gCountDownNan.SetActive(true);
                    xoCountDownNan.gameObject.SetActive(true);
                }

                // The small countdown first shows the point value, then switches to the remaining
                // round time after 4 s.
                xoCountDownNan.Init(esTaiXiu.point);

                gEffectWin.SetActive(true);

                int gateWin = esTaiXiu.GateWin();

                animResultGameOver.enabled = true;
                animGates[gateWin].enabled = true;

                LoadHistory();

                AddResutlToStatistic();

                UpdateUserInfo();

                // esResult is cleared with the round and stays null until GetTaiXiuResult answers,
                // so the win amount is shown only if that reply came first.
                if (esResult != null)
                {
                    HandleUpdateMoneyGameOver();
                }

                yield return new WaitForSeconds(4);

                gEffectWin.SetActive(false);

                xoCountDownNan.Init(esTaiXiu.GetCountDown());
                xoCountDownNan.StartCountDown();
            }
        }

        // Plain path: the result shows at once, and waits of 5 s and 2 s apply only when the dice
        // animated (otherwise 0.1 s and none). User info and win amount are applied last.
        if (!isNan)
        {
            uiDice.OnDiceDone();

            int gateWin = esTaiXiu.GateWin();

            animResultGameOver.enabled = true;
            animGates[gateWin].enabled = true;

            LoadHistory();

            AddResutlToStatistic();

            gCountDownNan.SetActive(true);
            xoCountDownNan.gameObject.SetActive(true);
            xoCountDownNan.Init(esTaiXiu.point);

            gEffectWin.SetActive(true);

            yield return new WaitForSeconds(isPlayResult ? 5f : 0.1f);

            gEffectWin.SetActive(false);

            xoCountDownNan.Init(esTaiXiu.GetCountDown());
            xoCountDownNan.StartCountDown();

            yield return new WaitForSeconds(isPlayResult ? 2f : 0);

            UpdateUserInfo();

            if (esResult != null)
            {
                HandleUpdateMoneyGameOver();
            }
        }
    }

    /// <summary>
    /// Only an open statistic layer is updated. vanId must parse as an integer, and dice needs
    /// three values.
    /// </summary>
    private void AddResutlToStatistic()
    {
        LTaiXiuStatistic statistic = UILayerController.Instance.GetLayer<LTaiXiuStatistic>();

        if (statistic != null)
        {
            ESTaiXiuWebStatisticItem itemStatistic = new ESTaiXiuWebStatisticItem();
            itemStatistic.Id = int.Parse(esTaiXiu.vanId);
            itemStatistic.DiceNumber1 = esTaiXiu.dice[0];
            itemStatistic.DiceNumber2 = esTaiXiu.dice[1];
            itemStatistic.DiceNumber3 = esTaiXiu.dice[2];

            statistic.UpdateResult(itemStatistic);
        }
    }

    public void ShowNotify(string str)
    {
        // Switching off then on replays anything the notice does on enable, even when it is
        // already visible.
        gNotify.SetActive(false);
        gNotify.SetActive(true);
        txtNotify.text = str;
    }

    public void ShowNotifySpecial(string str)
    {
        // Stays visible until ClearUI, which also lets UpdateGameInfo show it again in a later
        // round.
        gNotifySpecial.SetActive(true);
        txtNotifySpecial.text = str;
    }

    /// <summary>
    /// Resets the round view, clears esResult so a new win amount must arrive, returns the result
    /// animation to y = 0, and restores the default gate icons.
    /// </summary>
    private void ClearUI()
    {
        uiDice.Clear();
        isBeted = false;
        esResult = null;
        gCountDownNan.SetActive(false);
        gNanContent.SetActive(false);
        gNotify.SetActive(false);
        gEffectWin.SetActive(false);
        gNotifySpecial.SetActive(false);
        txtId.text = string.Empty;
        txtTaiMoney.text = "0";
        txtXiuMoney.text = "0";
        txtTaiMoneyMe.text = string.Empty;
        txtXiuMoneyMe.text = string.Empty;
        txtTaiPlayer.text = "0";
        txtXiuPlayer.text = "0";
        txtTaiInput.text = "0";
        txtXiuInput.text = "0";
        animResultGameOver.enabled = false;
        animResultGameOver.transform.localPosition = new Vector3(animResultGameOver.transform.localPosition.x, 0, 0);
        animGates.ForEach(a => a.enabled = false);
        for (int i = 0; i < imgIconGates.Count; i++)
        {
            imgIconGates[i].sprite = sprGates[i];
        }
        xoCountDown.StopCountDown();
        xoCountDown.gameObject.SetActive(false);
        xoCountDownNan.StopCountDown();
        xoCountDownNan.gameObject.SetActive(false);
    }

    /// <summary>
    /// Uses currentGate as it is when the reply arrives. Example: moneyXiuBeted 1000 plus a 500 bet
    /// gives 1500, and "F0" writes "1500" with no decimals into xiuMoneyMe.
    /// </summary>
    private void HandleBet()
    {
        if(currentGate == 0)
        {          
            esTaiXiu.moneyXiuBeted += moneyJustBet;
        }
        else
        {           
            esTaiXiu.moneyTaiBeted += moneyJustBet;
        }

        Database.Instance.UpdateUserCoin(Database.Instance.UserInfo().coin - moneyJustBet);
        esTaiXiu.xiuMoneyMe = esTaiXiu.moneyXiuBeted.ToString("F0");
        esTaiXiu.taiMoneyMe = esTaiXiu.moneyTaiBeted.ToString("F0");

        UpdateMeBet();
    }

    /// <summary>
    /// refundU goes back to the Xiu side and refundO to Tai; when refundU is positive, only the Xiu
    /// refund is applied. Example: refundU 200 with moneyXiuBeted 1000 adds 200 coins and leaves
    /// 800.
    /// </summary>
    private void HandleRefundCoin(int refundO, int refundU)
    {
        if (refundO > 0 || refundU > 0)
        {
            if (refundU > 0)
            {
                Database.Instance.UpdateUserCoin(Database.Instance.UserInfo().coin + refundU);
                esTaiXiu.moneyXiuBeted -= refundU;
                esTaiXiu.xiuMoneyMe = esTaiXiu.moneyXiuBeted.ToString("F0");
                txtXiuMoneyMe.text = Common.ConvertStringMoney(esTaiXiu.moneyXiuBeted);

                uiTDRefundXiu.InitNoColor(refundU);
            }
            else
            {
                if (refundO > 0)
                {
                    Database.Instance.UpdateUserCoin(Database.Instance.UserInfo().coin + refundO);
                    esTaiXiu.moneyTaiBeted -= refundO;
                    esTaiXiu.taiMoneyMe = esTaiXiu.moneyTaiBeted.ToString("F0");
                    txtTaiMoneyMe.text = Common.ConvertStringMoney(esTaiXiu.moneyTaiBeted);

                    uiTDRefundTai.InitNoColor(refundO);
                }
            }
        }
    }

    private void HandleUpdateMoneyGameOver()
    {
        // Own-bet labels are cleared at round end whether or not anything was won; the win text
        // appears only for a positive amount.
        txtXiuMoneyMe.text = string.Empty;
        txtTaiMoneyMe.text = string.Empty;

        if (esResult.winAmount > 0)
        {
            uiTDResult.Init(esResult.winAmount);
        }
    }

    private void SendTaiXiuBetRequest()
    {
        isBeted = true;

        UILayerController.Instance.ShowLoading();

        // dataGame gets the amount as a whole-number string, and moneyJustBet keeps it for
        // HandleBet when the confirmation arrives.
        WebServiceController.Instance.dataGame = xoKeyboard.otherNum.ToString("F0");
        moneyJustBet = xoKeyboard.otherNum;

        if (currentGate == 0)
        {
            SendRequest.SendBetTaiXiuXiu(xoKeyboard.otherNum);
        }
        else
        {
            SendRequest.SendBetTaiXiuTai(xoKeyboard.otherNum);
        }
    }
}
