/*
 * Runs the client side of one SmartFox betting room: seats players, sends bet, unbet, refund and
 * room-master requests, and animates chips in response to server commands. Init must run first: it
 * connects the layer, clears the board, stores the room and seats everyone already inside. After
 * that, extension responses drive the round in the order coin throw or wait, betting, refund,
 * results, with "bet", "unbet" and "gameResult" messages arriving in between. Players sit in four
 * places: uiUser for the local user, uiNhaCai for a player room master, the uiPlayers table seats,
 * and the off-table xdOtherPlayers slots. Player variable updates wait in cacheUpdateInfo until
 * the next coin throw. lastGateBets and esResult carry data from one round phase to a later one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Sfs2X;
using Sfs2X.Entities;
using Sfs2X.Entities.Variables;
using Sfs2X.Entities.Data;
using Sfs2X.Core;

/// <summary>
/// Most inspector references below are used by ClearUI and Init without null checks, so each one
/// needs to be assigned in the scene.
/// </summary>
public class LGameXocDia : UILayerSmartfox
{
    [Header("--------------------------------------------------")]

    [Space(40)]
    public PlayerInGameXocDia uiUser;
    /// <summary>
    /// Seat for a player room master. Its activeSelf is used throughout as the test for whether a
    /// player, rather than "system", holds that role.
    /// </summary>
    public PlayerInGameXocDia uiNhaCai;
    /// <summary>
    /// Fixed table seats. A seat whose GameObject is inactive counts as free in SwapPlayerToTable.
    /// </summary>
    public List<PlayerInGameXocDia> uiPlayers;

    /// <summary>
    /// Off-table slots for users who find no free seat. A slot is free while its userInfo is null.
    /// Awake fills this list with 21 entries.
    /// </summary>
    public List<XDOtherPlayer> xdOtherPlayers;

    //-------------------------------------------------
    // others
    public List<XOControlButton> xoButtons;

    [Space(10)]
    public UIGameChatController uiGameChatController;

    [Space(10)]
    public ChatClient uiOtherPlayerChat;

    //-------------------------------------------------
    // Database Game

    [Space(10)]
    public XOObjectPoolManager xoChipPool;
    public XOHuCommon xoHu;
    public XOXocDia xoXocDia;
    public XOCountDown xoCountDown;

    // --------------------------------------------

    [Space(10)]
    public TextDegree uiTDNhaCai;

    // button
    [Space(10)]
    public XOButton btDatLai;
    public XOButton btDatGapDoi;
    public XOButton btHuyCuoc;
    public XOButton btLamChuong;
    public XOButton btRefundChan;
    public XOButton btRefundLe;

    public XOButton btSound;

    // text
    [Space(10)]
    public Text txtSoPhong;
    public Text txtGoldCuoc;
    public Text txtId;
    public Text txtChanHistory;
    public Text txtLeHistory;
    public Text txtNotify;
    public Text txtVersion;

    // --------------------------------------------

    [Space(10)]
    public GameObject gUserInfo;
    public GameObject gOtherPlayer;
    public GameObject gChipSelected;
    public GameObject gClock;
    public GameObject gNhaCai;
    public GameObject gNhaCaiLockGate;
    public GameObject gNotify;
    public GameObject gBack;

    [Space(10)]
    public CanvasGroup canvasNhaCaiLockGate;

    // --------------------------------------------
    [Space(10)]
    public Transform transChipMove;

    [Space(10)]
    public List<UIXDGate> xdGates;
    public List<UIXDChipItem> xdChipItems;

    [Space(10)]
    public List<Image> gateHistories;

    /// <summary>
    /// Room joined in Init. OnPublicMessageEvent compares incoming messages against it by name and
    /// id.
    /// </summary>
    private Room room;
    private ESRoomDetail roomInfo;
    private GameClientData gameClientData;

    private List<ChatData> chatDatas;
    /// <summary>
    /// Gate index mapped to the chip values the user had on that gate. uiUser.LoadLastBet fills it
    /// at the start of RunResultState, and ButtonDatLaiClickListener replays it in a later round.
    /// </summary>
    private Dictionary<int, List<int>> lastGateBets;
    private List<UserPlayingInfo> playerInfos;

    private int historyChan;
    private int historyLe;
    /// <summary>
    /// Copy of roomInfo.maxBet. It caps the total the user may have spread across all gates in one
    /// round.
    /// </summary>
    private double maxBet;

    private UIXDChipItem xdChipItemSelected;
    /// <summary>
    /// Per-user results from the "gameResult" command. RunResultState reads it only at its end, and
    /// it is reset at each coin throw, so results show only if that command arrives before the
    /// animation finishes.
    /// </summary>
    private ESXDGameResult esResult;
    /// <summary>
    /// Index of the chip that was selected when the refund phase disabled the chips, or -1. The
    /// next betting phase reselects it.
    /// </summary>
    private int cacheIndexChipSelected;
    /// <summary>
    /// Latest user variables keyed by userName. They are merged in OnUserVariablesUpdateEvent and
    /// applied to the seats only at the next coin throw, then emptied.
    /// </summary>
    private Dictionary<string, UserPlayingInfo> cacheUpdateInfo;
    /// <summary>
    /// Only ever set to false in this class. OnUserExitRoomResponse treats the user's own exit as a
    /// leave while it stays false.
    /// </summary>
    private bool beKicked;
    /// <summary>
    /// Set by "unBetSuccess" so that the next result state leaves the notify panel visible once,
    /// instead of hiding it.
    /// </summary>
    private bool isRefundSuccess;
    /// <summary>
    /// Becomes true only at a coin throw or wait. A user who joins during betting therefore gets
    /// the wait message instead of usable chips.
    /// </summary>
    private bool allowBet;

    #region UnityEngine API

    /// <summary>
    /// Builds the collections before anything else runs, because ClearUI, which Init and HideLayer
    /// both call, iterates them.
    /// </summary>
    void Awake()
    {
        xdOtherPlayers = new List<XDOtherPlayer>();
        // Fixed at 21 slots. Once every table seat and every slot is filled, AddUser shows nothing
        // for further users.
        for (int i = 0; i < 21; i++)
        {
            xdOtherPlayers.Add(new XDOtherPlayer());
        }

        lastGateBets = new Dictionary<int, List<int>>();

        cacheUpdateInfo = new Dictionary<string, UserPlayingInfo>();
    }

    #endregion

    #region Layer API
    public override void StartLayer()
    {
        base.StartLayer();
        chatDatas = new List<ChatData>();
        txtVersion.text = Common.GetVersionGame();
    }

    public override void ShowLayer()
    {
        base.ShowLayer();
        // Subscribed here and removed in HideLayer, so a layer shown several times still holds
        // only one handler.
        Database.Instance.OnUserUpdateEvent += OnUserUpdateEvent;
    }

    public override void HideLayer()
    {
        base.HideLayer();
        Database.Instance.OnUserUpdateEvent -= OnUserUpdateEvent;
        uiGameChatController.ButtonCloseClickListener();
        // Resets the board so the next Init starts from empty seats, gates and history.
        ClearUI();
    }

    protected override void AddListener()
    {
        base.AddListener();
        xoCountDown.OnCountDownComplete += OnCountDownComplete;
    }

    protected override void RemoveListener()
    {
        base.RemoveListener();
        xoCountDown.OnCountDownComplete -= OnCountDownComplete;
    }

    #endregion

    #region Button Listener
    public void ButtonCaptureClickListener()
    {
        LPopup.OpenPopup("THÔNG BÁO", "Tính năng chụp ảnh báo lỗi sẽ được cập nhật ở phiên bản tiếp theo!", true);
    }

    public void ButtonBuyClickListener()
    {
        Database.Instance.ButtonBuyClickListener();
    }

    public void ButtonChatClickListener()
    {
        uiGameChatController.Init(this, chatDatas, room);
    }

    public void ButtonInviteClickListener()
    {
        UILayerController.Instance.ShowLoading();
        // The search is run against the Lobby room. OnUserFindResult hides the loading indicator
        // and opens the invite list.
        SFSSendFindUsersRequest(_sfs.RoomManager.GetRoomByName("Lobby"), 0d);
    }

    public void ButtonSoundClickListener()
    {
        // Saves the inverted sound flag, then refreshes the button icon from the newly stored
        // value.
        Database.Instance.SaveMusic(!Database.Instance.dLocal.dLocalModel.isOffSound);
        Common.SetButtonSoundStatus(btSound);
    }

    /// <summary>
    /// Replays the last round's bets, one request per gate carrying that gate's total. Example:
    /// lastGateBets {0:[100,500], 1:[1000]} gives totalBet 1600. With 400 already bet and maxBet
    /// 2000, 2000 is not above 2000, so it sends 600 to gate 0 and 1000 to gate 1.
    /// </summary>
    public void ButtonDatLaiClickListener()
    {
        double totalBet = 0;

        foreach (var item in lastGateBets)
        {
            totalBet += item.Value.Sum();
        }
        
        // With no remembered bets, for example in the first round after Init, the button does
        // nothing.
        if (totalBet > 0)
        {
            if (totalBet + uiUser.GetMoneyBeted() > maxBet)
            {
                LPopup.OpenPopupKhongDuocCuocQuaMucCuoc();
            }
            else
            {
                foreach (var item in lastGateBets)
                {
                    int sum = item.Value.Sum(a => a);
                    // A gate whose total exceeds the user's coin is skipped without any message.
                    // Bet then repeats both the cap check and the coin check.
                    if (sum <= uiUser.userInfo.coin)
                    {
                        Bet(item.Key, sum);
                    }
                }
            }
        }
    }

    public void ButtonHuyCuocClickListener()
    {
        // The server answers with "unbet", and HandleUnBet removes the chips. Nothing changes
        // locally here.
        SFSSendRoomExtensionRequest("unbet", null);
    }

    /// <summary>
    /// Doubles the current stake by sending each gate's present total again. Example: 300 on gate 0
    /// and 200 on gate 1 gives 500. Since 1000 is not above a maxBet of 1000, it sends 300 and 200.
    /// </summary>
    public void ButtonDatGapDoiClickListener()
    {
        double moneyBetted = uiUser.GetMoneyBeted();

        if (moneyBetted > 0)
        {
            if (moneyBetted + moneyBetted > maxBet)
            {
                LPopup.OpenPopupKhongDuocCuocQuaMucCuoc();
            }
            else
            {
                foreach (var item in uiUser.gateChips)
                {
                    // Adds up the values of the chips the user already has on this gate.
                    int sum = item.Value.Sum(a => a.value);
                    if (sum <= uiUser.userInfo.coin)
                    {
                        Bet(item.Key, sum);
                    }
                }
            }
        }
    }

    public void ButtonCloseClickListener()
    {
        LPopup.OpenPopupOutRoom(LeaveRoomListener);
    }

    /// <summary>
    /// Works as a toggle. Clicking the selected chip deselects it and hides the highlight, and
    /// clicking another chip moves the selection and the highlight to it. HandleBet and
    /// HandleBetingState also call this to deselect or reselect by index.
    /// </summary>
    public void ButtonChipClickListener(int indexChip)
    {
        if (xdChipItemSelected != null)
        {
            xdChipItemSelected.UnSelectChip();
            if (xdChipItemSelected.index == indexChip)
            {
                xdChipItemSelected = null;
                gChipSelected.SetActive(false);
                return;
            }
        }

        xdChipItemSelected = xdChipItems[indexChip];
        xdChipItemSelected.SelectChip();
        gChipSelected.SetActive(true);
        gChipSelected.transform.position = xdChipItemSelected.transform.position;
    }

    /// <summary>
    /// A gate click with no chip selected does nothing. Otherwise it bets the selected chip's value
    /// on that gate.
    /// </summary>
    public void ButtonGateClickListener(int indexGate)
    {
        if (xdChipItemSelected != null)
        {
            Bet(indexGate, xdChipItemSelected.value);
        }
    }

    /// <summary>
    /// Lists the users in table seats and in off-table slots. The local user and the player room
    /// master are not included.
    /// </summary>
    public void ButtonViewOtherPlayerClickListener()
    {
        List<UserPlayingInfo> allPlayers = new List<UserPlayingInfo>();

        foreach (var item in uiPlayers)
        {
            if (item.userInfo != null)
            {
                allPlayers.Add(item.userInfo);
            }
        }

        foreach (var item in xdOtherPlayers)
        {
            if (item.userInfo != null)
            {
                allPlayers.Add(item.userInfo);
            }
        }

        var lPlayerInfo = (LPlayerInGame)UILayerController.Instance.ShowLayer(UILayerKey.LPlayerInGame);
        lPlayerInfo.Init(allPlayers);
    }

    public void ButtonLamChuongClickListener()
    {
        // The client-side threshold is 20 times the room's maxBet. For example, a maxBet of 10000
        // requires at least 200000 coin. HandleRequestRoomMaster handles the server's reply.
        if (CanBeRoomMaster())
        {
            SFSSendRoomExtensionRequest("requestRoomMaster", null);
        }
        else
        {
            LPopup.OpenPopup("THÔNG BÁO", "Cần tồi thiểu " + Common.ConvertStringMoney(roomInfo.maxBet * 20) + " để làm cái.", true);
        }
    }

    /// <summary>
    /// The refund buttons are shown only when the user is the room master (see HandleRefundState).
    /// The gate index is passed straight to the request.
    /// </summary>
    public void ButtonRefundClickListener(int indexGate)
    {
        SFSSendXocDiaRefundRequest(uiUser.userInfo.userName, indexGate);
    }
    #endregion

    #region LeaveRoom
    /// <summary>
    /// Callback of the leave-room confirmation. The loading indicator stays up until
    /// OnUserExitRoomResponse reports the user's own exit.
    /// </summary>
    private void LeaveRoomListener(bool isOk)
    {
        if (isOk)
        {
            UILayerController.Instance.ShowLoading();
            SFSSendLeaveRoomRequest(room);
        }
    }

    /// <summary>
    /// Removes the listeners before Close so that no further server events reach this closed layer.
    /// The lobby is then reloaded using the room's id.
    /// </summary>
    private void LeaveRoomServerKick(bool isOk)
    {
        if (isOk)
        {
            RemoveListener();
            Close();
            LLobby lobby = UILayerController.Instance.GetLayer<LLobby>();
            lobby.ReloadLobby(room.Id);
        }
    }
    #endregion

    #region Connect
    /// <summary>
    /// Callback of the disconnect popup. It stops listening before disconnecting, then returns to
    /// login.
    /// </summary>
    private void CloseConnection(bool isOk)
    {
        if (isOk)
        {
            RemoveListener();
            SFSDisconnect();
            UILayerController.Instance.GotoLogin();
        }
    }
    #endregion

    #region Timer
    private void OnCountDownComplete()
    {
        
    }
    #endregion

    #region SFSListener
    /// <summary>
    /// A response carrying success=false stops here and shows its description, if it has one, as an
    /// error. Responses without a "success" key are dispatched by command, and unknown commands are
    /// ignored.
    /// </summary>
    protected override void OnExtensionResponse(BaseEvent resData)
    {
        SFSObject data = (SFSObject)resData.Params["params"];
        string cmd = data.GetUtfString("command");

        if (data.ContainsKey("success"))
        {
            bool success = data.GetBool("success");
            if (!success)
            {
                string description = data.GetUtfString("description");
                if (!string.IsNullOrEmpty(description))
                {
                    NotifyController.Instance.Init(description, NotifyController.TypeNotify.Error);
                }

                return;
            }
        }

        switch (cmd)
        {
            case "didEnter":
                HandleDidEnterEvent(data);
                break;
            // "wait" reuses the coin-throw handling, so both start a new round locally.
            case "wait":
                HandleWait(data);
                break;
            case "coinsThrowingState":
                HandleCoinThrowState(data);
                break;
            
            case "bettingState":
                HandleBetingState(data);
                break;
            
            case "refundState":
                HandleRefundState(data);
                break;
            
            case "resultsState":
                HandleResultState(data);
                break;

            case "gameResult":
                HandleGameResult(data);
                break;

            case "updateRoomMaster":
                HandleUpdateRoomMaster(data);
                break;

            case "jackPot":
                HandleJackPot(data);
                break;

            case "bet":
                HandleBet(data);
                break;

            case "unbet":
                HandleUnBet(data);
                break;

            case "requestRoomMaster":
                HandleRequestRoomMaster(data);
                break;

            case "refund":
                HandleRefund(data);
                break;

            case "unBetSuccess":
                HandleUnBetSuccess(data);
                break;
        }
    }

    /// <summary>
    /// Drops public messages from any room other than the current one, comparing both name and id.
    /// </summary>
    protected override void OnPublicMessageEvent(BaseEvent resData)
    {
        Room resRoom = (Room)resData.Params["room"];
        if (!resRoom.Name.Equals(room.Name) || resRoom.Id != room.Id)
        {
            return;
        }

        SFSObject data = (SFSObject)resData.Params["data"];
        string cmd = data.GetUtfString("command");

        switch (cmd)
        {
            case "chat":
                HandleChat(data);
                break;
        }
    }

    /// <summary>
    /// When the result has no "users" entry, the invite layer opens with an empty list.
    /// </summary>
    protected override void OnUserFindResult(BaseEvent resData)
    {
        UILayerController.Instance.HideLoading();

        List<User> foundUsers = new List<User>();
        if (resData.Params.Contains("users"))
        {
            foundUsers = (List<User>)resData.Params["users"];
        }

        var lInvite = (LInviteGame)UILayerController.Instance.ShowLayer(UILayerKey.LInviteGame);
        lInvite.Init(this, foundUsers, uiUser.userInfo, room, roomInfo);
    }

    /// <summary>
    /// Every user who enters is seated through AddUser, which also recognises the local user.
    /// </summary>
    protected override void OnUserEnterRoomResponse(BaseEvent resData)
    {
        SFSUser curUser = (SFSUser)resData.Params["user"];
        UserPlayingInfo uInfoTemp = new UserPlayingInfo(curUser);
        AddUser(uInfoTemp);
    }

    /// <summary>
    /// On the user's own exit, the layer closes and the lobby reloads. When another user leaves,
    /// the room-master seat is cleared if it held them; otherwise DeleteUser returns their chips
    /// and frees their seat or slot.
    /// </summary>
    protected override void OnUserExitRoomResponse(BaseEvent resData)
    {
        SFSUser curUser = (SFSUser)resData.Params["user"];
        UserPlayingInfo uInfoTemp = new UserPlayingInfo(curUser);

        if (curUser.IsItMe)
        {
            if (!beKicked)
            {
                UILayerController.Instance.HideLoading();
                LeaveRoomServerKick(true);
            }
        }
        else
        {
            if (uiNhaCai.gameObject.activeSelf && uiNhaCai.userInfo.userName.Equals(uInfoTemp.userName))
            {
                uiNhaCai.ClearUI();
            }
            else
            {
                DeleteUser(uInfoTemp.userName);
            }
        }
    }

    /// <summary>
    /// Merges the update into the cached entry for that user, or adds it, and pushes the merged
    /// entry to Database. The seats are not refreshed until HandleCoinThrowState, so coin changes
    /// made during a round appear at the next throw.
    /// </summary>
    protected override void OnUserVariablesUpdateEvent(BaseEvent resData)
    {
        if (!resData.Params.Contains("user"))
        {
            return;
        }

        SFSUser user = (SFSUser)resData.Params["user"];
        UserPlayingInfo uInfoTemp = new UserPlayingInfo(user);

        if (cacheUpdateInfo.ContainsKey(uInfoTemp.userName))
        {
            cacheUpdateInfo[uInfoTemp.userName].UpdateInfo(uInfoTemp);
        }
        else
        {
            cacheUpdateInfo.Add(uInfoTemp.userName, uInfoTemp);
        }

        Database.Instance.UpdateUserInfo(cacheUpdateInfo[uInfoTemp.userName]);
    }

    protected override void OnRoomVariablesUpdateEvent(BaseEvent resData)
    {
        if (resData.Params.Contains("changedVars"))
        {
            var changedVarsName = (List<string>)resData.Params["changedVars"];
            // Acts only when "gameInfo" is among the changed variables and the room still holds
            // it. The jackpot arrives as a string and is parsed as a double.
            if (changedVarsName.Contains("gameInfo") && room.ContainsVariable("gameInfo"))
            {
                SFSObject sfo = (SFSObject)room.GetVariable("gameInfo").GetSFSObjectValue();
                if (sfo.ContainsKey("jackPot"))
                {
                    string jackPot = sfo.GetUtfString("jackPot");
                    xoHu.UpdateHu(double.Parse(jackPot));
                }

                if (sfo.ContainsKey("gameState"))
                {
                    HandleGameStateUpdateEvent(sfo);
                }
            }
        }
    }

    protected override void OnConnectionLostResponse(BaseEvent resData)
    {
        LPopup.OpenPopupDisconnect(CloseConnection);
    }
    #endregion

    #region Database Listener
    /// <summary>
    /// Skips updates equal to the cached entry for the same user. Otherwise it subtracts the money
    /// currently on gates, so the displayed coin excludes it. Example: coin 5000 with 1200 bet
    /// shows 3800; with 6000 bet it is clamped to 0. The passed object itself is modified.
    /// </summary>
    public void OnUserUpdateEvent(UserPlayingInfo newInfo)
    {
        if (!cacheUpdateInfo.ContainsKey(newInfo.userName) || !newInfo.Equals(cacheUpdateInfo[newInfo.userName]))
        {
            newInfo.coin -= uiUser.GetMoneyBeted();
            if (newInfo.coin < 0)
            {
                newInfo.coin = 0;
            }

            uiUser.UpdateUserInfo(newInfo);
        }
    }
    #endregion

    #region Functions
    public void Init(SmartFox server, Room curRoom, GameClientData game, ESRoomDetail roomInfo)
    {
        // SFSInit comes before AddListener, and ClearUI comes before the room fields are set, so
        // the old board is wiped before the new room's players are seated.
        SFSInit(server);
        AddListener();
        ClearUI();

        room = curRoom;
        gameClientData = game;
        this.roomInfo = roomInfo;

        playerInfos = Common.GetUserInCurrentRoom(room);

        Common.SetButtonSoundStatus(btSound);

        chatDatas = new List<ChatData>();

        maxBet = roomInfo.maxBet;

        txtSoPhong.text = "Số phòng: " + room.Id;
        txtGoldCuoc.text = "Mức cược: " + Common.ConvertSubMoneyString(roomInfo.minBet, 3, false) + " - " + Common.ConvertSubMoneyString(roomInfo.maxBet, 3, false);
        txtId.gameObject.SetActive(false);

        // roomInfo.chipType is read by the same index as xdChipItems, so it needs at least as many
        // entries. int.Parse throws if an entry is not an integer.
        for (int i = 0; i < xdChipItems.Count; i++)
        {
            xdChipItems[i].Init(i, int.Parse(roomInfo.chipType[i]));
        }

        // Starts a new heartbeat coroutine on every Init call.
        StartCoroutine(SendHeartBeat());

        ShowPlayer();

        // Seats every user already in the room, then lets each button refresh its state.
        xoButtons.ForEach(a => a.CheckTab());
    }

    /// <summary>
    /// "system" means no player holds the master role. The default master view is shown and the
    /// request button is enabled. A previous player master is moved back to a seat, unless that
    /// player is the local user, who still occupies uiUser.
    /// </summary>
    private void LoadNhaCai(string masterName)
    {
        if (masterName.Equals("system"))
        {
            gNhaCai.SetActive(true);
            gNhaCaiLockGate.SetActive(false);

            btLamChuong.gameObject.SetActive(true);
            btLamChuong.XOInteractable = true;
            // Sets the gate overlay to full alpha when "system" is master and to 0.4 when a player
            // is.
            canvasNhaCaiLockGate.alpha = 1f;

            if (uiNhaCai.gameObject.activeSelf)
            {
                UserPlayingInfo userTemp = uiNhaCai.userInfo;
                if (!userTemp.userName.Equals(uiUser.userInfo.userName))
                {
                    AddUser(userTemp);
                }
                uiNhaCai.ClearUI();
            }
        }
        else
        {
            gNhaCai.SetActive(false);
            gNhaCaiLockGate.SetActive(true);
            btLamChuong.gameObject.SetActive(false);
            canvasNhaCaiLockGate.alpha = 0.4f;

            UserPlayingInfo uInfo = null;
            // When the local user is master, uiUser keeps them as well, so they appear in both
            // places.
            if (uiUser.userInfo.userName.Equals(masterName))
            {
                uInfo = uiUser.userInfo;
            }
            else
            {
                // A master found in a table seat or an off-table slot first gets their chips back,
                // and that seat or slot is then cleared.
                PlayerInGameXocDia player = Common.GetPlayerInGame(uiPlayers, masterName);
                if (player != null)
                {
                    uInfo = player.userInfo;
                    player.GiveBackChip();
                    player.ClearUI();
                }
                else
                {
                    XDOtherPlayer otherPlayer = GetOtherPlayerByUserName(masterName);
                    if (otherPlayer != null)
                    {
                        uInfo = otherPlayer.userInfo;
                        otherPlayer.GiveBackChip();
                        otherPlayer.ResetPlayer();
                    }
                }
            }

            // If the master is not found anywhere, uiNhaCai is left as it was.
            if (uInfo != null)
            {
                uiNhaCai.Init(uInfo, room, xoChipPool);
            }
        }
    }

    private void ShowPlayer()
    {
        foreach (var info in playerInfos)
        {
            AddUser(info);
        }
    }

    /// <summary>
    /// With a null image, the next inactive history image is used. Once all are in use, every image
    /// is hidden, the first one is reused and both counters restart at 0. An even whiteNumber, such
    /// as 2, increments historyChan and colours the image white. An odd one, such as 3, increments
    /// historyLe and colours it red.
    /// </summary>
    private void AddHistory(int whiteNumber, Image img)
    {
        if (img == null)
        {
            img = Common.FindObjectInActive(gateHistories);
            if (img == null)
            {
                gateHistories.ForEach(a => a.gameObject.SetActive(false));
                img = gateHistories[0];
                historyChan = 0;
                historyLe = 0;
            }
        }

        img.gameObject.SetActive(true);

        bool isChan = whiteNumber % 2 == 0;
        if (isChan)
        {
            historyChan++;
            txtChanHistory.text = historyChan.ToString();
        }
        else
        {
            historyLe++;
            txtLeHistory.text = historyLe.ToString();
        }

        img.color = Common.ParseColor(isChan ? Common.HEX_WHITE : Common.HEX_RED);
    }

    /// <summary>
    /// The local user is matched by comparing userName with the Database uid. Anyone else takes the
    /// first free table seat, then the first empty slot, and is not shown if both are full.
    /// </summary>
    private void AddUser(UserPlayingInfo uInfoTemp)
    {
        if (uInfoTemp.userName.Equals(Database.Instance.UserInfo().uid))
        {
            Database.Instance.UpdateUserInfo(uInfoTemp);
            uiUser.Init(uInfoTemp, room, xoChipPool);
        }
        else
        {
            PlayerInGameXocDia uiPlayer = Common.FindObjectInActive(uiPlayers);

            if (uiPlayer != null)
            {
                uiPlayer.Init(uInfoTemp, room, xoChipPool);
            }
            else
            {
                XDOtherPlayer xdOtherPlayer = xdOtherPlayers.FirstOrDefault(a => a.userInfo == null);
                if (xdOtherPlayer != null)
                {
                    xdOtherPlayer.Init(uInfoTemp, room, xoChipPool);
                }
            }
        }
    }

    /// <summary>
    /// Tries the table seats first, then the off-table slots. In either case the player's chips are
    /// returned before the seat or slot is cleared.
    /// </summary>
    private void DeleteUser(string username)
    {
        PlayerInGameXocDia playerInGame = Common.GetPlayerInGame(uiPlayers, username);

        if (playerInGame != null)
        {
            playerInGame.GiveBackChip();
            playerInGame.ClearUI();
        }
        else
        {
            XDOtherPlayer otherPlayer = GetOtherPlayerByUserName(username);

            if (otherPlayer != null)
            {
                otherPlayer.GiveBackChip();
                otherPlayer.ResetPlayer();
            }
        }
    }

    /// <summary>
    /// Fills each inactive table seat with the first occupied off-table slot, then empties that
    /// slot. It stops once no occupied slot remains. It runs at each coin throw, so players move
    /// only between rounds.
    /// </summary>
    private void SwapPlayerToTable()
    {
        foreach (var item in uiPlayers)
        {
            if (!item.gameObject.activeSelf)
            {
                XDOtherPlayer otherPlayer = xdOtherPlayers.FirstOrDefault(a => a.userInfo != null);
                if (otherPlayer != null)
                {
                    item.Init(otherPlayer.userInfo, room, xoChipPool);
                    otherPlayer.ResetPlayer();
                }
                else
                {
                    return;
                }
            }
        }
    }

    private void ShowNotify(string str)
    {
        txtNotify.text = str;
        gNotify.SetActive(true);
    }

    /// <summary>
    /// Resets all per-room state. The lists in lastGateBets are emptied but their gate keys remain.
    /// The pool gets its chips back before the seats are cleared.
    /// </summary>
    private void ClearUI()
    {
        beKicked = false;
        allowBet = false;
        isRefundSuccess = false;

        DisableAllAction();
        esResult = null;
        cacheIndexChipSelected = -1;

        cacheUpdateInfo.Clear();

        foreach (var item in lastGateBets)
        {
            item.Value.Clear();
        }

        gateHistories.ForEach(a => a.gameObject.SetActive(false));
        xdGates.ForEach(a => a.Clear());

        gNotify.SetActive(false);

        gClock.SetActive(false);

        btRefundChan.gameObject.SetActive(false);
        btRefundLe.gameObject.SetActive(false);

        historyChan = 0;
        historyLe = 0;
        txtChanHistory.text = string.Empty;
        txtLeHistory.text = string.Empty;

        xoChipPool.GiveBackAll();
        uiUser.ClearUI();
        uiNhaCai.ClearUI();
        uiPlayers.ForEach(a => a.ClearUI());
        xdOtherPlayers.ForEach(a => a.ResetPlayer());

        xoXocDia.Idle();
    }

    /// <summary>
    /// Blocks betting: every chip is cleared and deselected, and the rebet, double and cancel
    /// buttons are disabled.
    /// </summary>
    private void DisableAllAction()
    {
        xdChipItems.ForEach(a => a.Clear());
        xdChipItemSelected = null;
        gChipSelected.SetActive(false);
        btDatGapDoi.XOInteractable = false;
        btDatLai.XOInteractable = false;
        btHuyCuoc.XOInteractable = false;
    }

    /// <summary>
    /// The user never gets chips while they are the player room master. Otherwise each chip is
    /// checked against the user's coin, and the three bet buttons are enabled.
    /// </summary>
    private void CalculationChipCanUse()
    {
        if (uiNhaCai.gameObject.activeSelf && uiNhaCai.userInfo.userName.Equals(uiUser.userInfo.userName))
        {
            return;
        }

        xdChipItems.ForEach(a => a.ValidateChip(uiUser.userInfo.coin));
        btDatGapDoi.XOInteractable = true;
        btDatLai.XOInteractable = true;
        btHuyCuoc.XOInteractable = true;
    }

    private bool CanBeRoomMaster()
    {
        return uiUser.userInfo.coin >= (roomInfo.maxBet * 20);
    }

    /// <summary>
    /// Client-side checks only. The chips appear when the server echoes a "bet" command. Example:
    /// 1500 already bet plus 600 gives 2100, which is above a maxBet of 2000, so the popup opens
    /// and nothing is sent.
    /// </summary>
    private void Bet(int betType, int betValue)
    {
        if (uiUser.GetMoneyBeted() + betValue > maxBet)
        {
            LPopup.OpenPopupKhongDuocCuocQuaMucCuoc();
            return;
        }

        if (betValue <= uiUser.userInfo.coin)
        {
            SFSSendXocDiaBetRequest(uiUser.userInfo.userName, betValue, betType);
        }
        else
        {
            NotifyController.Instance.Init("Không đủ tiền để đặt cửa", NotifyController.TypeNotify.Error);
        }
    }

    /// <summary>
    /// Splits a value greedily, walking from the last chip item to the first; with chips in
    /// ascending order, larger chips are used first. Example: chips [100,500,1000,5000] and 6700
    /// give 5000, then 1700 gives 1000, then 700 gives 500, then 200 gives 100 and 100. Any
    /// remainder smaller than the smallest chip is dropped.
    /// </summary>
    private List<int> GetChipValues(int value)
    {
        List<int> result = new List<int>();

        for (int i = xdChipItems.Count - 1; i >= 0; i--)
        {
            int chipValue = xdChipItems[i].value;
            int chipAvailable = value / chipValue;
            value = value % chipValue;
            if (chipAvailable > 0)
            {
                result.AddRange(Enumerable.Repeat(chipValue, chipAvailable));
            }
        }

        return result;
    }

    /// <summary>
    /// Matches only occupied slots, so free slots with a null userInfo are never compared.
    /// </summary>
    private XDOtherPlayer GetOtherPlayerByUserName(string username)
    {
        return xdOtherPlayers.FirstOrDefault(a => a.userInfo != null && a.userInfo.userName.Equals(username));
    }
    #endregion

    #region Handle
    /// <summary>
    /// A room-master change reuses LoadNhaCai with the player name from roomMasterInfo.
    /// </summary>
    private void HandleUpdateRoomMaster(SFSObject sfo)
    {
        SFSObject roomMasterInfo = (SFSObject)sfo.GetSFSObject("roomMasterInfo");
        string masterName = roomMasterInfo.GetUtfString("playerName");
        LoadNhaCai(masterName);
    }

    /// <summary>
    /// Reacts only to the local user's own request. The button is disabled so the request cannot be
    /// repeated.
    /// </summary>
    private void HandleRequestRoomMaster(SFSObject sfo)
    {
        string username = sfo.GetUtfString("userName");
        if (username.Equals(uiUser.userInfo.userName))
        {
            btLamChuong.XOInteractable = false;
            LPopup.OpenPopup("Thông báo", "Yêu cầu làm chương thành công.", true);
        }
    }

    /// <summary>
    /// The winner gets the jackpot layer. Everyone else sees a coloured notice naming the winner
    /// and the amount. The amount arrives as a string.
    /// </summary>
    private void HandleJackPot(SFSObject sfo)
    {
        string displayName = sfo.GetUtfString("displayName");
        string username = sfo.GetUtfString("userName");
        string moneyAdd = sfo.GetUtfString("moneyAdd");
        
        double jpMoney = double.Parse(moneyAdd);

        if (!uiUser.userInfo.userName.Equals(username))
        {
            string notifyStr = "Chúc mừng người chơi: " + Common.FillColorString(displayName,Common.HEX_VIOLET) + " đã trúng hũ " + 
                Common.FillColorString(Common.ConvertStringMoney(jpMoney) + " GO", Common.HEX_BLUE);
            NotifyController.Instance.Init(notifyStr, NotifyController.TypeNotify.Normal);
        }
        else
        {
            var lJackPot = (LJackPot)UILayerController.Instance.ShowLayer(UILayerKey.LJackPot);
            lJackPot.Init(jpMoney);
        }
    }

    private void HandleGameStateUpdateEvent(SFSObject sfo)
    {
    }

    /// <summary>
    /// Loads past results into gateHistories in queue order, by index, so the queue can't be longer
    /// than that list. Then it shows the jackpot and the current master.
    /// </summary>
    private void HandleDidEnterEvent(SFSObject sfo)
    {
        ESXDGameInfo gameInfo = new ESXDGameInfo((SFSObject)sfo.GetSFSObject("gameInfo"));

        for (int i = 0; i < gameInfo.statistic.resultQueue.Count; i++)
        {
            AddHistory(gameInfo.statistic.resultQueue[i], gateHistories[i]);
        }

        xoHu.UpdateHu(double.Parse(gameInfo.jackPot));
        LoadNhaCai(gameInfo.masterInfo.playerName);
    }

    /// <summary>
    /// Accepts both payload shapes, with the bet either nested in "betInfo" or at the top level.
    /// betType indexes xdGates directly.
    /// </summary>
    private void HandleBet(SFSObject sfo)
    {
        int betType = 0;
        int betValue = 0;
        string username = sfo.GetUtfString("userName");

        if (sfo.ContainsKey("betInfo"))
        {
            SFSObject betInfo = (SFSObject)sfo.GetSFSObject("betInfo");
            betType = betInfo.GetInt("betType");
            betValue = betInfo.GetInt("betValue");
        }
        else
        {
            betType = sfo.GetInt("betType");
            betValue = sfo.GetInt("betValue");
        }

        int indexChipValue = xdChipItems.FindIndex(a => a.value == betValue);

        UIXDGate uiGate = xdGates[betType];

        List<int> chipValues = new List<int>();
        // A value equal to a single chip is drawn as that chip. Any other value is split by
        // GetChipValues.
        if (indexChipValue >= 0)
        {
            chipValues.Add(betValue);
        }
        else
        {
            chipValues = GetChipValues(betValue);
        }

        // After the user's own bet, chip affordability is checked again. A selected chip the user
        // can no longer pay for is deselected, because calling the listener with its own index
        // toggles it off.
        if (uiUser.userInfo.userName.Equals(username))
        {
            uiUser.Bet(chipValues, xdChipItems, betType, uiGate, transChipMove, null, true);
            CalculationChipCanUse();

            if (xdChipItemSelected != null && !xdChipItemSelected.CanSelect())
            {
                ButtonChipClickListener(xdChipItemSelected.index);
            }
        }
        else
        {
            PlayerInGameXocDia player = Common.GetPlayerInGame(uiPlayers, username);
            if (player != null)
            {
                player.Bet(chipValues, xdChipItems, betType, uiGate, transChipMove, null, false);
            }
            else
            {
                XDOtherPlayer otherPlayer = GetOtherPlayerByUserName(username);
                if (otherPlayer != null)
                {
                    // Off-table players bet from the shared other-player area, so their chips
                    // start from gOtherPlayer.
                    otherPlayer.Bet(chipValues, xdChipItems, betType, uiGate, transChipMove, gOtherPlayer.transform);
                }
            }
        }
    }

    private void HandleUnBet(SFSObject sfo)
    {
        string username = sfo.GetUtfString("userName");

        if (uiUser.userInfo.userName.Equals(username))
        {
            AudioController.Instance.PlayAudio("xd_unbet");
            uiUser.UnBet(transChipMove);
        }
        else
        {
            PlayerInGameXocDia pInGame = Common.GetPlayerInGame(uiPlayers, username);
            if (pInGame != null)
            {
                AudioController.Instance.PlayAudio("xd_unbet");
                pInGame.UnBet(transChipMove);
            }
            else
            {
                XDOtherPlayer otherPlayer = GetOtherPlayerByUserName(username);
                if (otherPlayer != null)
                {
                    AudioController.Instance.PlayAudio("xd_unbet");
                    otherPlayer.UnBet(transChipMove);
                }
            }
        }

        // After any unbet, each gate redraws the chips left on it.
        xdGates.ForEach(a => a.ReShowChip());
    }

    private void HandleWait(SFSObject sfo)
    {
        HandleCoinThrowState(sfo);
    }

    /// <summary>
    /// Starts a round. A user whose coin is below minBet is taken out of the room. Otherwise
    /// betting is allowed, gates and pooled chips are reset, free seats are filled, and cached
    /// updates are applied and dropped.
    /// </summary>
    private void HandleCoinThrowState(SFSObject sfo)
    {
        if (Database.Instance.UserInfo().coin < roomInfo.minBet)
        {
            LeaveRoomListener(true);
            LPopup.OpenPopupKickByNotEnoughMoney(roomInfo.minBet);
            return;
        }

        allowBet = true;
        esResult = null;
        xdGates.ForEach(a => a.Clear());

        xoChipPool.GiveBackAll();

        SwapPlayerToTable();

        if (cacheUpdateInfo.ContainsKey(uiUser.userInfo.userName))
        {
            uiUser.UpdateUserInfo(cacheUpdateInfo[uiUser.userInfo.userName]);
        }

        if (uiNhaCai.userInfo != null && cacheUpdateInfo.ContainsKey(uiNhaCai.userInfo.userName))
        {
            uiNhaCai.UpdateUserInfo(cacheUpdateInfo[uiNhaCai.userInfo.userName]);
        }

        foreach (var item in uiPlayers)
        {
            if (item.userInfo != null && cacheUpdateInfo.ContainsKey(item.userInfo.userName))
            {
                item.UpdateUserInfo(cacheUpdateInfo[item.userInfo.userName]);
            }
        }

        foreach (var item in xdOtherPlayers)
        {
            if (item.userInfo != null && cacheUpdateInfo.ContainsKey(item.userInfo.userName))
            {
                // Off-table slots have no display, so the cached data is merged straight into
                // their userInfo.
                item.userInfo.UpdateInfo(cacheUpdateInfo[item.userInfo.userName]);
            }
        }

        cacheUpdateInfo.Clear();

        gClock.SetActive(false);
        gNotify.SetActive(false);

        // The animation depends on xoXocDia.isMoBatState: UpBat when it is set, XocDia otherwise.
        if (xoXocDia.isMoBatState)
        {
            xoXocDia.UpBat();
        }
        else
        {
            xoXocDia.XocDia();
        }
    }

    /// <summary>
    /// leaveSecond is in milliseconds, and the countdown ends 0.8 s early. For example, 15000 gives
    /// 14.2 s. The chip selected before the refund phase is reselected only if it is not hidden as
    /// unaffordable.
    /// </summary>
    private void HandleBetingState(SFSObject sfo)
    {
        if (allowBet)
        {
            CalculationChipCanUse();
            if (cacheIndexChipSelected != -1 && !xdChipItems[cacheIndexChipSelected].gHide.activeSelf)
            {
                ButtonChipClickListener(cacheIndexChipSelected);
            }
            cacheIndexChipSelected = -1;

            ShowNotify("Hãy chọn cửa để đặt");
        }
        else
        {
            ShowNotify("Xin vui lòng đợi ván sau");
        }

        float betSession = sfo.GetInt("leaveSecond");
        gClock.SetActive(true);
        xoCountDown.Init((betSession / 1000f) - 0.8f);
        xoCountDown.StartCountDown();
    }

    /// <summary>
    /// Saves the current chip selection before DisableAllAction clears it, so HandleBetingState can
    /// restore it.
    /// </summary>
    private void HandleRefundState(SFSObject sfo)
    {
        cacheIndexChipSelected = xdChipItemSelected != null ? xdChipItemSelected.index : -1;

        DisableAllAction();
        float refundSession = sfo.GetInt("leaveSecond");
        gClock.SetActive(true);
        xoCountDown.Init((refundSession / 1000f) - 0.8f);
        xoCountDown.StartCountDown();

        ShowNotify("Nhà cái dừng đặt cược");
        // The refund buttons appear only for a local user who is also the player room master.
        if (uiNhaCai.gameObject.activeSelf && uiNhaCai.userInfo.userName.Equals(uiUser.userInfo.userName))
        {
            btRefundChan.gameObject.SetActive(true);
            btRefundLe.gameObject.SetActive(true);
        }
    }

    private void HandleUnBetSuccess(SFSObject sfo)
    {
        AudioController.Instance.PlayAudio("xd_unbet");
        uiUser.UnBet(transChipMove);
        isRefundSuccess = true;
        ShowNotify("Số dư GO của bạn không đủ để đặt cược");

        // The new balance arrives as a string and is parsed as an int. It updates both the stored
        // info and the displayed coin.
        int money = int.Parse(sfo.GetUtfString("money"));
        uiUser.userInfo.UpdateMoney(money);
        uiUser.ShowTextCoin(money);
    }

    /// <summary>
    /// Clears the refunded gate and returns chips on it to every seat and slot. uiUser gets its
    /// chips back only when a player other than the local user is room master.
    /// </summary>
    private void HandleRefund(SFSObject sfo)
    {
        int gate = sfo.GetInt("gateRefund");
        
        btRefundChan.gameObject.SetActive(false);
        btRefundLe.gameObject.SetActive(false);

        xdGates[gate].Clear();
        if (uiNhaCai.gameObject.activeSelf && !uiNhaCai.userInfo.userName.Equals(uiUser.userInfo.userName))
        {
            uiUser.RefundChip(gate, transChipMove);
        }

        foreach (var item in uiPlayers)
        {
            item.RefundChip(gate, transChipMove);
        }

        foreach (var item in xdOtherPlayers)
        {
            item.RefundChip(gate, transChipMove);
        }
    }

    /// <summary>
    /// Stops the countdown and hides the refund buttons. It then records whiteNumber in the
    /// history, reveals the result, and hands the winning gate indices and the master's moneyAdd to
    /// RunResultState.
    /// </summary>
    private void HandleResultState(SFSObject sfo)
    {
        xoCountDown.StopCountDown();
        gClock.SetActive(false);

        btRefundChan.gameObject.SetActive(false);
        btRefundLe.gameObject.SetActive(false);

        SFSObject gameInfo = (SFSObject)sfo.GetSFSObject("gameInfo");
        SFSObject masterInfo = (SFSObject)gameInfo.GetSFSObject("banker");

        int whiteNumber = masterInfo.GetInt("whiteNumber");
        int bankerMoneyAdd = masterInfo.GetInt("moneyAdd");

        List<int> resultIndex = gameInfo.GetIntArray("resultIndex").ToList();

        AddHistory(whiteNumber, null);

        xoXocDia.SetDice(whiteNumber);
        xoXocDia.MoBat();

        // The notify panel is hidden unless an unbet success message is showing. That flag is
        // consumed once here.
        if (!isRefundSuccess)
        {
            gNotify.SetActive(false);
        }
        else
        {
            isRefundSuccess = false;
        }
        StartCoroutine(RunResultState(resultIndex, bankerMoneyAdd));
    }

    /// <summary>
    /// Runs the result animation on a fixed schedule of about 4.1 s. Losing gates go to the master,
    /// winnings come back from the master, chips are collected, then each result is shown.
    /// lastGateBets is filled first, before the board changes.
    /// </summary>
    private IEnumerator RunResultState(List<int> resultIndex, int bankerMoneyAdd)
    {
        uiUser.LoadLastBet(lastGateBets, uiNhaCai.gameObject.activeSelf);

        yield return new WaitForSeconds(1);

        AudioController.Instance.PlayAudio("xd_unbet");

        double coin = 0;

        for (int i = 0; i < xdGates.Count; i++)
        {
            // Collects the chips on losing gates and adds their values into coin. This total is
            // shown by uiTDNhaCai when "system" is master.
            if (!resultIndex.Contains(i))
            {
                foreach (var item in xdGates[i].chips)
                {
                    coin += item.value;
                    // Chips fly to the player master's avatar if that seat is active, or to the
                    // default master area otherwise.
                    item.MoveWithTopToHide(transChipMove, uiNhaCai.gameObject.activeSelf ? uiNhaCai.imgAvatar.transform.position : gNhaCai.transform.position);
                }

                xdGates[i].chips.Clear();
                xdGates[i].ShowLose();
            }
            else
            {
                xdGates[i].ShowWin();
            }
        }

        yield return new WaitForSeconds(0.4f);

        if (!uiNhaCai.gameObject.activeSelf)
        {
            uiTDNhaCai.Init(coin);
        }

        yield return new WaitForSeconds(1);

        AudioController.Instance.PlayAudio("xd_unbet");

        for (int i = 0; i < xdGates.Count; i++)
        {
            if (resultIndex.Contains(i))
            {
                foreach (var item in xdGates[i].chips)
                {
                    // Copies of the winning chips are made and shown from the same master position
                    // used for the losing chips.
                    item.CreateCloneAndShow(transChipMove, uiNhaCai.gameObject.activeSelf ? uiNhaCai.imgAvatar.transform.position : gNhaCai.transform.position);
                }
            }
        }

        yield return new WaitForSeconds(1.2f);

        AudioController.Instance.PlayAudio("xd_unbet");

        // Chips on winning gates with no owning player or slot are gathered here. They move from
        // gBack.
        List<XDPlayerChip> aloneChips = new List<XDPlayerChip>();
        for (int i = 0; i < xdGates.Count; i++)
        {
            if (resultIndex.Contains(i))
            {
                foreach (var item in xdGates[i].chips)
                {
                    if (item.uiPlayer == null && item.otherPlayer == null)
                    {
                        aloneChips.Add(item);
                    }
                }
            }
        }

        if (aloneChips.Count > 0)
        {
            // Sorting on a bool puts chips without a chipItem before those with one. The index i
            // staggers each chip's movement.
            aloneChips = aloneChips.OrderBy(a => a.chipItem != null).ToList();
            for (int i = 0; i < aloneChips.Count; i++)
            {
                aloneChips[i].posStart = gBack.transform.position;
                aloneChips[i].MoveGameWin(i, transChipMove);
            }
        }

        uiUser.CollectWinChip(resultIndex, transChipMove);
        uiPlayers.ForEach(a => a.CollectWinChip(resultIndex, transChipMove));
        xdOtherPlayers.ForEach(a => a.CollectWinChip(resultIndex, transChipMove));

        yield return new WaitForSeconds(0.5f);

        // If no "gameResult" arrived before this point, the chips have moved but no per-player
        // results are shown.
        if (esResult != null)
        {
            if (uiNhaCai.gameObject.activeSelf)
            {
                uiNhaCai.DegreeMoney(bankerMoneyAdd);
                if (uiUser.userInfo.userName.Equals(uiNhaCai.userInfo.userName))
                {
                    // When the local user is the room master, the banker amount is shown on uiUser
                    // as well.
                    uiUser.DegreeMoney(bankerMoneyAdd);
                }
            }

            uiUser.ShowGameResult(esResult.GetResultByUserName(uiUser.userInfo.userName));

            foreach (var item in uiPlayers)
            {
                if (item.gameObject.activeSelf && item.userInfo != null)
                {
                    item.ShowGameResult(esResult.GetResultByUserName(item.userInfo.userName));
                }
            }

            foreach (var item in xdOtherPlayers)
            {
                if (item.userInfo != null)
                {
                    item.ShowGameResult(esResult.GetResultByUserName(item.userInfo.userName));
                }
            }
        }
    }

    private void HandleGameResult(SFSObject sfo)
    {
        esResult = new ESXDGameResult(sfo);
    }

    /// <summary>
    /// Every chat message is stored for the chat panel. It bubbles over the user, the player master
    /// or a table seat. Senders in off-table slots or not seated appear in the shared chat line
    /// with their display name.
    /// </summary>
    private void HandleChat(SFSObject sfo)
    {
        ChatData chatData = new ChatData(sfo);
        chatDatas.Add(chatData);
        if (chatData.userName.Equals(uiUser.userInfo.userName))
        {
            uiUser.ShowChat(chatData.chat);
        }
        else if (uiNhaCai.gameObject.activeSelf && uiNhaCai.userInfo.userName.Equals(chatData.userName))
        {
            uiNhaCai.ShowChat(chatData.chat);
        }
        else
        {
            PlayerInGameXocDia player = Common.GetPlayerInGame(uiPlayers, chatData.userName);
            if (player == null)
            {
                uiOtherPlayerChat.Init(chatData.displayName + ": " + chatData.chat);
            }
            else
            {
                player.ShowChat(chatData.chat);
            }
        }

        // The open chat panel gets the new line right away. A closed panel gets the stored list
        // when ButtonChatClickListener opens it.
        if (uiGameChatController.gameObject.activeSelf)
        {
            uiGameChatController.AddChat(chatData);
        }
    }
    #endregion
}
