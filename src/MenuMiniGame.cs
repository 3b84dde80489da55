/*
 * Drives a draggable floating menu of mini games and keeps a live Tài Xỉu status badge on it. Game
 * buttons close the menu if it is open and send a game data request. The Tài Xỉu button instead
 * starts a chain of requests, your bid then history, whose responses arrive through
 * OnWebServiceResponse and end by showing the game layer. A countdown poll, started by InitTaiXiu
 * and rescheduled from each countdown response, keeps the shared ESTaiXiu state current and
 * refreshes the badge, while a separate loop requests mail whenever the menu is shown. Open and
 * close are animator triggers, and their done callbacks reset the drag limits that
 * MenuMiniGameEvent clamps against.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MenuMiniGame : MonoBehaviour
{
    [HideInInspector]
    public bool isOpen;//menu đã được mở

    /// <summary>
    /// Set by ButtonOpenMenu and cleared by OnOpenDone or OnCloseDone, so clicks that arrive during
    /// an open or close animation are ignored.
    /// </summary>
    private bool isRunning;//bắt đầu chạy mở hoặc đóng
    [Space(20)]
    public RectTransform rect;
    public Transform tranBtTaiXiu;
    [Space(10)]
    public Button btBong;
    public Button btTaixuu;
    public Button btMinipoker;
    public Button bt777;
    [Space(10)]
    public Animator anim;
    public Animation animTaiXiu;
    public GameObject gTaiXiuStatus;//đang chơi phiên mới hay có kết quả
    public GameObject gTaiStatus;//kết quả tài
    public GameObject gXiuStatus;//kết quả xỉu
    public GameObject gItemContent;
    public XOCountDown xoTaiXiuCountDown;

    //biến vị trí của menu
    public Vector3[] posTaiXiuStatus;
    /// <summary>
    /// Edge margin for the drag limits while the menu is closed; rangeBorder takes its place while
    /// the menu is open, both applied through CalculatorMaxPos.
    /// </summary>
    public float distanceConst;
    /// <summary>
    /// minPos and maxPos are the local-space drag bounds read by MenuMiniGameEvent;
    /// CalculatorMaxPos overwrites both in Awake, so values set in the Inspector are replaced.
    /// </summary>
    public Vector2 minPos;
    public Vector2 maxPos;
    public float rangeBorder;
    public GameObject menuItem;

    //tài xỉu
    private ESTaiXiu esTaiXiu;
    [HideInInspector]
    public bool isTaiXiuOpening;
    /// <summary>
    /// Becomes true once the Tài Xỉu layer is shown; while it is true the badge stays hidden,
    /// polling runs at most every 2 seconds during betting, and bid balances go to the layer's
    /// cache instead of the database.
    /// </summary>
    public bool isTaiXiuOpened;
    /// <summary>
    /// Guards WaitToGetData so only one countdown request is pending at a time; it is cleared when
    /// a countdown response arrives, on pause, and when the Tài Xỉu window opens.
    /// </summary>
    private bool isGetTaiXiuDataSended;

    /// <summary>
    /// Non-null while the menu is shown; StopAllCoroutines leaves this reference set, which is how
    /// pause and window open know to restart the mail loop.
    /// </summary>
    private Coroutine mailCoroutine;

    private static MenuMiniGame instance;
    public static MenuMiniGame Instance {
        get {
            // Falls back to a scene search when Awake has not run yet or the stored instance was
            // destroyed.
            if (instance == null) {
                instance = FindObjectOfType<MenuMiniGame>();
            }
            return instance;
        }
    }

    private void Awake() {
        // Keeps a single instance: a later copy destroys its own GameObject before touching any
        // state.
        if (instance != null && instance != this) {
            Destroy(gameObject);
            return;
        }

        instance = this;
        // Starts with closed-menu bounds; with a 1280 by 720 rect and distanceConst 50, x spans
        // -590 to 590 and y spans -310 to 310.
        CalculatorMaxPos(distanceConst);
    }

    /// <summary>
    /// Pausing drops every pending poll and the in-progress open (with its loading view), because
    /// coroutines and responses may be lost while in the background; on resume polling restarts
    /// only if a login exists, and the mail loop if the menu is shown.
    /// </summary>
    private void OnApplicationPause(bool paused) {
        if (paused) {
            if (isTaiXiuOpening) {
                UILayerController.Instance.HideLoading();
            }
            isTaiXiuOpening = false;
            isGetTaiXiuDataSended = false;
            StopAllCoroutines();
        } else {
            if (Database.Instance.typeLogin != Database.LoginType.None) {
                StartCoroutine(WaitToGetData(0.5f));
            }
            if (mailCoroutine != null) {
                mailCoroutine = StartCoroutine(RequestGetMail());
            }
        }
    }

    //button mở menu
    public void ButtonOpenMenu() {
        if (isRunning) {
            return;
        }

        isRunning = true;
        // The trigger is picked from the current state; isOpen itself only changes when the
        // matching done callback runs.
        anim.SetTrigger(isOpen ? "Close" : "Open");
    }

    //mở game vòng quay may mắn
    public void ButtonGameVQMM() {
        // Every game button follows this order: close the menu if it is open, then, only when that
        // game's layer is not already up, log the play, show the loading view and request the
        // game's data.
        if (isOpen) {
            ButtonOpenMenu();
        }
        if (!UILayerController.Instance.IsLayerExisted(UILayerKey.LGameLuckySpin)) {
            XOAnalyticsManager.Instance.TrackPlayGame((int)ESTableGame.VQMM);
            UILayerController.Instance.ShowLoading();
            SendRequest.SendGetGameMiniData(WebServiceCode.Code.GetInfoGameLuckySpin, ESGameCode.LuckySpin);
        }
    }

    //mở game 777
    public void ButtonGame777() {
        if (isOpen) {
            ButtonOpenMenu();
        }
        if (!UILayerController.Instance.IsLayerExisted(UILayerKey.LGameCaoThap)) {
            XOAnalyticsManager.Instance.TrackPlayGame((int)ESTableGame.Slot);
            UILayerController.Instance.ShowLoading();
            SendRequest.SendGetGameMiniData(WebServiceCode.Code.GetInfoGameCaoThap, ESGameCode.UpAndDown);
        }
    }

    //mở game đại quý
    public void ButtonGameDaQuy() {
        if (isOpen) {
            ButtonOpenMenu();
        }
        if (!UILayerController.Instance.IsLayerExisted(UILayerKey.LGameDaQuy)) {
            XOAnalyticsManager.Instance.TrackPlayGame((int)ESTableGame.DaQuy);
            UILayerController.Instance.ShowLoading();
            SendRequest.SendGetGameMiniData(WebServiceCode.Code.GetInfoGameDaQuy, ESGameCode.DaQuy);
        }
    }

    //mở game đào mỏ
    public void ButtonGameBong() {
        if (isOpen) {
            ButtonOpenMenu();
        }
        if (!UILayerController.Instance.IsLayerExisted(UILayerKey.LGameDaoMo)) {
            XOAnalyticsManager.Instance.TrackPlayGame((int)ESTableGame.Bong);
            UILayerController.Instance.ShowLoading();
            SendRequest.SendGetGameMiniData(WebServiceCode.Code.GetInfoGameDaoMo, ESGameCode.DaoMo);
        }
    }

    //mở game mini poker
    public void ButtonGamePocker() {
        if (isOpen) {
            ButtonOpenMenu();
        }
        if (!UILayerController.Instance.IsLayerExisted(UILayerKey.LGameMiniPoker)) {
            XOAnalyticsManager.Instance.TrackPlayGame((int)ESTableGame.Poker);
            UILayerController.Instance.ShowLoading();
            SendRequest.SendGetGameMiniData(WebServiceCode.Code.GetInfoGameMiniPoker, ESGameCode.MiniPoker);
        }
    }

    //mở game tài xỉu
    public void ButtonGameTaiXiu() {
        // Maintenance and login are checked first and answered with a popup; in those cases the
        // menu stays open, unlike with the other game buttons.
        if (esTaiXiu.isMaintainance) {
            LPopup.OpenPopupTop("THÔNG BÁO", "Tài Xỉu đang bảo trì! Xin vui lòng quay lại sau!");
            return;
        }

        if (!esTaiXiu.isLogin) {
            LPopup.OpenPopupTop("THÔNG BÁO", "Bạn chưa đăng nhập!");
            return;
        }

        if (!UILayerController.Instance.IsLayerExisted(UILayerKey.LGameTaiXiu)) {
            if (isOpen) {
                ButtonOpenMenu();
            }
            // Marks the open sequence. The your-bid response then requests history, and the
            // history response shows the layer; each step checks this flag, so a sequence
            // cancelled by pause or failure does not continue.
            isTaiXiuOpening = true;
            UILayerController.Instance.ShowLoading();
            SendRequest.SendGetTaiXiuYourBid();
        }
    }

    //mở xong chạy animation
    public void OnOpenDone() {
        isRunning = false;
        isOpen = true;

        // Snaps the menu inside the open bounds before tightening the drag limits to rangeBorder,
        // so the opened panel is not left past the screen edge.
        AutoMoveMenuItem(GetPosOpen());
        CalculatorMaxPos(rangeBorder);
        ResetPosTaiXiu(false);
    }

    //trước khi đóng chạy animation
    public void OnBeforeCloseDone() {
        // Moves the badge back under menuItem before closing so it stays visible on the collapsed
        // menu.
        ResetPosTaiXiu(true);
    }

    //đóng xong chạy animation
    public void OnCloseDone() {
        isRunning = false;
        isOpen = false;

        CalculatorMaxPos(distanceConst);
        gItemContent.SetActive(false);
    }

    //thiết lập lại vị trí của tài xỉu trong menu
    private void ResetPosTaiXiu(bool isClose) {
        // SetParent keeps the world transform, so scale, rotation and local position are reset
        // afterwards. Index 0 is the closed position and index 1 the open one, so posTaiXiuStatus
        // needs at least two entries.
        gTaiXiuStatus.transform.SetParent(isClose ? menuItem.transform : tranBtTaiXiu);
        gTaiXiuStatus.transform.localScale = Vector3.one;
        gTaiXiuStatus.transform.eulerAngles = Vector3.zero;
        gTaiXiuStatus.transform.localPosition = posTaiXiuStatus[isClose ? 0 : 1];
    }

    private void OnWebServiceResponse(WebServiceCode.Code code, WebServiceStatus.Status status, string data, string baseData) {
        switch (code) {
            case WebServiceCode.Code.GetTaiXiuCountDown:
                // Cleared first so the WaitToGetData calls below are able to schedule the next
                // poll.
                isGetTaiXiuDataSended = false;

                bool isError = true;
                if (status == WebServiceStatus.Status.OK) {
                    // A successful body that contains "Message" is treated as an error and falls
                    // through to the 30 second retry.
                    if (!data.Contains("Message")) {
                        try {
                            ESTaiXiuWebData webData = JsonUtility.FromJson<ESTaiXiuWebData>(data);
                            esTaiXiu.UpdateGameInfo(webData);

                            if (esTaiXiu.isJustChangeState) {
                                UpdateStatusTaiXiu();
                                // On a transition into gameOver, the round result is requested for
                                // the current vanId.
                                if (esTaiXiu.gameState == "gameOver") {
                                    SendRequest.SendGetTaiXiuResult(esTaiXiu.vanId);
                                }
                            }

                            // Next poll delay: a non-positive countdown becomes 1; with the window
                            // open during betting it is capped at 2, so 7 becomes 2; waiting
                            // always polls after 1 second; in any other case, for example gameOver
                            // with only the badge showing, 7 stays 7.
                            float countDown = esTaiXiu.GetCountDown();
                            if (countDown <= 0) {
                                countDown = 1;
                            }

                            if (isTaiXiuOpened && esTaiXiu.gameState == "betting") {
                                countDown = (countDown > 2) ? 2 : countDown;
                            } else if (esTaiXiu.gameState == "waiting") {
                                countDown = 1;
                            }

                            StartCoroutine(WaitToGetData(countDown));
                            // Cleared once the next poll is scheduled, so a parse or update
                            // exception falls back to the 30 second retry.
                            isError = false;
                            // Each state change also refreshes the user's bid and balance.
                            if (esTaiXiu.isJustChangeState) {
                                SendRequest.SendGetTaiXiuYourBid();
                            }
                        } catch (System.Exception e) {
                            System.Console.WriteLine(e);
                        }
                    }
                }

                if (isError) {
                    StartCoroutine(WaitToGetData(30));
                }
                break;
            case WebServiceCode.Code.GetTaiXiuYourBid:
                if (status == WebServiceStatus.Status.OK) {
                    ESTaiXiuWebUserData webUserData = JsonUtility.FromJson<ESTaiXiuWebUserData>(data);
                    esTaiXiu.UpdateMeBet(webUserData);
                    // A balance of zero or less leaves coins untouched; a positive balance goes to
                    // the open layer's cache or, when the layer is closed, to the database.
                    if (webUserData.currentBlance > 0) {
                        if (isTaiXiuOpened) {
                            LGameTaiXiu lTaiXiu = UILayerController.Instance.GetLayer<LGameTaiXiu>();
                            lTaiXiu.userInfoCache = new UserPlayingInfo {
                                coin = webUserData.currentBlance,
                                userName = Database.Instance.UserInfo().uid,
                                level = Database.Instance.UserInfo().vipLevel,
                                lastTimeUpdate = System.DateTime.Now
                            };
                        } else {
                            Database.Instance.UpdateUserCoin(webUserData.currentBlance);
                        }
                    }

                    // During the open sequence the next step is the history request.
                    if (isTaiXiuOpening) {
                        SendRequest.SendGetTaiXiuHistory();
                    }
                } else {
                    if (isTaiXiuOpening) {
                        UILayerController.Instance.HideLoading();
                        isTaiXiuOpening = false;
                        // Internet errors get no popup here; only the loading view is removed.
                        if (status != WebServiceStatus.Status.INTERNET_ERROR) {
                            LPopup.OpenPopupTop("THÔNG BÁO", "Kết nối đến server tài xỉu không thành công! Xin vui lòng thử lại!");
                        }
                    }
                }
                break;
            case WebServiceCode.Code.GetTaiXiuHistory:
                // The loading view is hidden on every history response, even one that arrives
                // outside the open sequence.
                UILayerController.Instance.HideLoading();
                if (isTaiXiuOpening) {
                    isTaiXiuOpening = false;
                    if (status == WebServiceStatus.Status.OK) {
                        XOAnalyticsManager.Instance.TrackPlayGame((int)ESTableGame.TaiXiu);
                        ESTaiXiuWebHistory webHistory = JsonUtility.FromJson<ESTaiXiuWebHistory>(data);
                        esTaiXiu.UpdateHistory(webHistory);
                        ((LGameTaiXiu)UILayerController.Instance.ShowLayer(UILayerKey.LGameTaiXiu)).Init(esTaiXiu);

                        isTaiXiuOpened = true;
                        // Restarts polling at a 1 second cadence now that the window is open,
                        // discarding any slower pending wait; the mail loop stopped with it starts
                        // again if the menu is shown.
                        isGetTaiXiuDataSended = false;
                        StopAllCoroutines();
                        StartCoroutine(WaitToGetData(1));
                        if (mailCoroutine != null) {
                            mailCoroutine = StartCoroutine(RequestGetMail());
                        }
                        // Hides the badge now that the layer is open.
                        UpdateStatusTaiXiu();
                    } else {
                        if (status != WebServiceStatus.Status.INTERNET_ERROR) {
                            LPopup.OpenPopupTop("THÔNG BÁO", "Kết nối đến server tài xỉu bị lỗi! Xin vui lòng thử lại!");
                        }
                    }
                }
                break;
            case WebServiceCode.Code.GetTaiXiuEvent:
                // The event payload is read from baseData, not from data; an empty baseData keeps
                // the previous event.
                if (status == WebServiceStatus.Status.OK && !string.IsNullOrEmpty(baseData)) {
                    XODebug.LogWarning("baseData " + baseData);
                    esTaiXiu.txEvent = JsonUtility.FromJson<ESTaiXiuEvent>(baseData);
                }
                break;
        }
    }

    /// <summary>
    /// AddListener is called from InitTaiXiu and RemoveListener from Disconnect.
    /// </summary>
    private void AddListener() {
        WebServiceController.Instance.OnWebServiceResponse += OnWebServiceResponse;
    }

    private void RemoveListener() {
        WebServiceController.Instance.OnWebServiceResponse -= OnWebServiceResponse;
    }

    //show menu
    public void Show() {
        menuItem.SetActive(true);
        // Starts the mail loop whose handle Hide uses to stop it.
        mailCoroutine = StartCoroutine(RequestGetMail());
    }

    //hide menu
    public void Hide() {
        menuItem.SetActive(false);
        if (mailCoroutine != null) {
            StopCoroutine(mailCoroutine);
            mailCoroutine = null;
        }
    }

    //mất kết nối
    public void Disconnect() {
        // Stops the countdown poll and the mail loop together, then hides the badge and drops the
        // response subscription.
        StopAllCoroutines();
        gTaiXiuStatus.SetActive(false);

        RemoveListener();
    }

    public void InitTaiXiu() {
        // Replaces the shared game state and clears all open flags before subscribing, then
        // fetches the event and starts the first poll after 0.8 seconds.
        esTaiXiu = new ESTaiXiu();
        isTaiXiuOpening = false;
        isTaiXiuOpened = false;
        isGetTaiXiuDataSended = false;
        AddListener();

        SendRequest.SendGetTaiXiuEventRequest();
        StartCoroutine(WaitToGetData(0.8f));
    }

    //request mail lấy về số dư từ các giải chấp lớn
    private IEnumerator RequestGetMail() {
        // The first mail request goes out 10 seconds after start, then one every 310 seconds (a
        // 300 second wait plus 10).
        while (true) {
            yield return new WaitForSeconds(10);
            SendRequest.SendMailRequest(1, 30);
            yield return new WaitForSeconds(60 * 5);
        }
    }

    //cập nhật trạng đánh bắt kịp tài xỉu
    public void UpdateStatusTaiXiu() {
        // The badge is hidden while the Tài Xỉu layer is open, the menu is inactive, the game is
        // in maintenance or the user is not logged in.
        if (isTaiXiuOpened || !menuItem.activeSelf || esTaiXiu.isMaintainance || !esTaiXiu.isLogin) {
            if (xoTaiXiuCountDown.gameObject.activeSelf) {
                xoTaiXiuCountDown.StopCountDown();
            }

            gTaiXiuStatus.SetActive(false);
            return;
        }

        switch (esTaiXiu.gameState) {
            // refun and waiting leave whatever the badge already shows.
            case "refun":
            case "waiting":
                return;
            default:
                // Other states reset every badge part first, so only the branch below decides what
                // is visible; any state other than gameOver and betting ends fully hidden.
                gTaiXiuStatus.SetActive(false);
                animTaiXiu.enabled = false;
                gTaiXiuStatus.transform.localScale = Vector3.one;

                gTaiStatus.SetActive(false);
                gXiuStatus.SetActive(false);

                if (xoTaiXiuCountDown.gameObject.activeSelf) {
                    xoTaiXiuCountDown.StopCountDown();
                }

                xoTaiXiuCountDown.gameObject.SetActive(false);

                switch (esTaiXiu.gameState) {
                    case "gameOver":
                        gTaiXiuStatus.SetActive(true);
                        animTaiXiu.enabled = true;
                        // Points above 10 show the Tài result, for example 11; 10 or less shows
                        // Xỉu.
                        if (esTaiXiu.point > 10) {
                            gTaiStatus.SetActive(true);
                        } else {
                            gXiuStatus.SetActive(true);
                        }

                        break;
                    case "betting":
                        gTaiXiuStatus.SetActive(true);
                        xoTaiXiuCountDown.gameObject.SetActive(true);
                        // The countdown widget is seeded from the remaining time of the current
                        // betting round.
                        xoTaiXiuCountDown.Init(esTaiXiu.GetCountDown());
                        xoTaiXiuCountDown.StartCountDown();
                        break;
                }
                break;
        }
    }

    private IEnumerator WaitToGetData(float delay) {
        // When a poll is already pending, this run yields one frame and ends without sending, so
        // repeated calls never stack requests.
        if (isGetTaiXiuDataSended) {
            yield return null;
            yield break;
        }

        isGetTaiXiuDataSended = true;

        yield return new WaitForSeconds(delay);
        SendRequest.SendGetTaiXiuCountDown();
    }

    //di chuyển menu về thời gian 0.1
    public void AutoMoveMenuItem(Vector3 pos) {
        // Tweens the local position over 0.1 seconds with an ease-out curve.
        LeanTween.moveLocal(menuItem, pos, 0.1f).setEase(LeanTweenType.easeOutSine);
    }

    #region CALCULATOR_POSITION
    //tính vị trí di chuyển mouse up
    public Vector3 MoveMouseUp() {
        // Snaps the menu to the nearer of the two edges of its quadrant by comparing the gap to
        // the top or bottom bound with the gap to the side bound. With maxPos (590, 310) and
        // localPos (400, 250), 60 is less than 190, so y becomes 310 and x stays 400. Absolute
        // values on the negative side rely on minPos being below zero.
        Vector3 localPos = menuItem.transform.localPosition;

        float x = localPos.x;
        float y = localPos.y;
        // A position exactly at 0 on an axis is treated as the left or bottom side.
        if (localPos.x > 0) {
            if (localPos.y > 0) {
                if (maxPos.y - localPos.y < maxPos.x - localPos.x) {
                    y = maxPos.y;
                } else {
                    x = maxPos.x;
                }
            } else {
                if (Mathf.Abs(minPos.y) - Mathf.Abs(localPos.y) < maxPos.x - localPos.x) {
                    y = minPos.y;
                } else {
                    x = maxPos.x;
                }
            }
        } else {
            if (localPos.y > 0) {
                if (maxPos.y - localPos.y < Mathf.Abs(minPos.x) - Mathf.Abs(localPos.x)) {
                    y = maxPos.y;
                } else {
                    x = minPos.x;
                }
            } else {
                if (Mathf.Abs(minPos.y) - Mathf.Abs(localPos.y) < Mathf.Abs(minPos.x) - Mathf.Abs(localPos.x)) {
                    y = minPos.y;
                } else {
                    x = minPos.x;
                }
            }
        }
        return new Vector3(x, y);
    }

    //vị trí menu mở
    private Vector3 GetPosOpen() {
        Vector3 localPos = menuItem.transform.localPosition;

        float x = localPos.x;
        float y = localPos.y;

        // Each axis is clamped to half the rect size minus rangeBorder; with width 1280 and
        // rangeBorder 100, an x of 600 becomes 540, while z is kept as it was.
        if (localPos.x > (rect.sizeDelta.x / 2 - rangeBorder)) {
            x = (rect.sizeDelta.x / 2 - rangeBorder);
        } else if (localPos.x < (-rect.sizeDelta.x / 2 + rangeBorder)) {
            x = (-rect.sizeDelta.x / 2 + rangeBorder);
        }

        if (localPos.y > (rect.sizeDelta.y / 2 - rangeBorder)) {
            y = (rect.sizeDelta.y / 2 - rangeBorder);
        } else if (localPos.y < (-rect.sizeDelta.y / 2 + rangeBorder)) {
            y = (-rect.sizeDelta.y / 2 + rangeBorder);
        }

        return new Vector3(x, y, localPos.z);
    }

    //tính toán vị trí giới hạn di chuyển của đối tượng
    private void CalculatorMaxPos(float distance) {
        // Bounds are symmetric about the rect centre and shrink by distance on every side.
        minPos = new Vector2(
            -rect.sizeDelta.x / 2 + distance,
            -rect.sizeDelta.y / 2 + distance
        );

        maxPos = new Vector2(
            rect.sizeDelta.x / 2 - distance,
            rect.sizeDelta.y / 2 - distance
        );
    }
    #endregion
}

/// <summary>
/// Drag handler for the menu object; it clamps against the MenuMiniGame.Instance bounds, so that
/// instance must exist during a drag.
/// </summary>
public class MenuMiniGameEvent : EventTrigger
{
    //biến phục vụ drag
    private Vector3 offset;
    private bool isDown;

    public override void OnDrag(PointerEventData data) {
        Vector3 pos = UILayerController.Instance.GetMousePoint();
        // Keeps the grab offset so the menu does not jump to the pointer, then clamps the
        // resulting local position.
        transform.position = new Vector3(pos.x, pos.y, transform.position.z) + offset;

        transform.localPosition = FixedMove();
    }

    //bắt đầu drag
    public override void OnInitializePotentialDrag(PointerEventData data) {
        offset = gameObject.transform.position - UILayerController.Instance.GetMousePoint();
        // z is zeroed so dragging never changes the object's depth.
        offset = new Vector3(offset.x, offset.y, 0);
    }

    //fixed di chuyển vượt giới hạn
    private Vector3 FixedMove() {
        // Clamps each axis to minPos and maxPos; the returned vector resets local z to 0.
        float x = transform.localPosition.x;
        if (transform.localPosition.x > MenuMiniGame.Instance.maxPos.x) {
            x = MenuMiniGame.Instance.maxPos.x;
        } else if (transform.localPosition.x < MenuMiniGame.Instance.minPos.x) {
            x = MenuMiniGame.Instance.minPos.x;
        }

        float y = transform.localPosition.y;
        if (transform.localPosition.y > MenuMiniGame.Instance.maxPos.y) {
            y = MenuMiniGame.Instance.maxPos.y;
        } else if (transform.localPosition.y < MenuMiniGame.Instance.minPos.y) {
            y = MenuMiniGame.Instance.minPos.y;
        }

        return new Vector3(x, y);
    }
}
