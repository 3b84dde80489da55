/*
 * Runs the client side of a multi-player dice betting room over a SmartFox connection, turning
 * server extension responses into table animations, player seats and button states. Init opens the
 * connection, fills room labels and chip values, and seats everyone already in the room. Server
 * commands then move each round through coin throwing (table reset and seat refill), betting
 * (chips enabled, countdown), refund (betting closed, shaker animation) and results (dice shown,
 * chips paid out by a coroutine). Outgoing bets pass through Bet, which checks the stake cap and
 * the user's coin, while chips appear on the table only when the server echoes a "bet" command.
 * ClearUI resets per-room state and runs from both Init and HideLayer.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Sfs2X;
using Sfs2X.Entities;
using Sfs2X.Core;
using UnityEngine.UI;
using Sfs2X.Entities.Data;
using System;

/// <summary>
/// Room screen for this game; the SmartFox send helpers and event hooks it overrides come from
/// UILayerSmartfox.
/// </summary>
public class LGameBauCua : UILayerSmartfox
{
    #region UI Variables
    [Header("--------------------------------------------------")]

    [Space(40)]

    public PlayerInGameBauCua uiUser;

    /// <summary>
    /// Visible seats for other players. AddUser fills a seat through Common.FindObjectInActive, and
    /// a player goes into bcOtherPlayers only when no seat is returned.
    /// </summary>
    public List<PlayerInGameBauCua> uiPlayers;

    /// <summary>
    /// Overflow slots for players without a seat; a slot is free while its userInfo is null. Awake
    /// rebuilds this list with a fixed 21 entries.
    /// </summary>
    public List<BCOtherPlayer> bcOtherPlayers;

    [Space(10)]

    public UIGameChatController uiGameChatController;

    [Space(10)]

    public ChatClient uiOtherPlayerChat;

    [Space(10)]

    public XOObjectPoolManager xoChipPool;

    public XOHuCommon xoHu;

    public XOXocDiaBauCua xoXocDia;

    public XOCountDown xoCountDown;

    public List<XOControlButton> xoButtons;

    [Space(10)]

    public TextDegree uiTDNhaCai;

    [Space(10)]

    public XOButton btDatLai;
    public XOButton btDatGapDoi;
    public XOButton btHuyCuoc;
    public XOButton btSound;

    [Space(10)]

    public Text txtSoPhong;
    public Text txtGoldCuoc;
    public Text txtId;
    public Text txtNotify;
    public Text txtVersion;

    [Space(10)]

    public GameObject gUserInfo;
    public GameObject gOtherPlayer;
    public GameObject gChipSelected;
    public GameObject gClock;
    public GameObject gNhaCai;
    public GameObject gNotify;
    public GameObject gBack;

    [Space(10)]

    public Transform transChipMove;

    [Space(10)]

    public List<UIBCGate> bcGates;

    /// <summary>
    /// Chip buttons; entry i takes its value from roomInfo.chipType[i] in Init. GetChipValues walks
    /// this list from the last entry down, so it expects values in ascending order.
    /// </summary>
    public List<UIXDChipItem> xdChipItems;
    #endregion

    #region Data Variables

    private Room room;  // Data room server

    private ESRoomDetail roomInfo;

    private GameClientData gameClientData; // Data local

    private List<ChatData> chatDatas; // Data chat

    /// <summary>
    /// Gate index to the chip values the user staked in the previous round, filled by
    /// uiUser.LoadLastBet at the result stage and replayed by the re-bet button. ClearUI empties
    /// each list but keeps the keys.
    /// </summary>
    private Dictionary<int, List<int>> lastGateBets;  // Data last bet of user (server)

    private List<UserPlayingInfo> playerInfos;  // Data player playing game (server)

    /// <summary>
    /// Cap on the user's total stake in one round, copied from roomInfo.maxBet in Init and checked
    /// by Bet and both re-bet buttons.
    /// </summary>
    private double maxBet;  // Mức cược cao nhất của các cửa

    private UIXDChipItem xdChipItemSelected; // Chip item đang chọn để cược

    private ESBCGameResult esResult;  // Kết quả vòng chơi (server)

    /// <summary>
    /// -1 means no chip; set when betting closes so the same chip can be reselected when the next
    /// betting state begins.
    /// </summary>
    private int cacheIndexChipSelected;  // Cache index của chip được chọn

    /// <summary>
    /// Latest user-variable data per user name. Entries build up during a round and are applied to
    /// the seats, then cleared, at the next coin-throwing state.
    /// </summary>
    private Dictionary<string, UserPlayingInfo> cacheUpdateInfo;  // Cache thông tin update

    private bool beKicked;  // bị đá ra phòng ?

    /// <summary>
    /// Set by an unbet-success response so the refund notice stays on screen through one result
    /// state; HandleResultState resets it.
    /// </summary>
    private bool isRefundSuccess; // Có hoàn tiền?

    /// <summary>
    /// Stays false from entry until the first coin-throwing state, so a player who joins mid-round
    /// only gets the wait notice when betting opens.
    /// </summary>
    private bool allowBet; // Cho phép đặt cược?

    #endregion

    #region Initialization

    private void Awake()
    {
        bcOtherPlayers = new List<BCOtherPlayer>();

        // Fixed number of overflow slots; once every seat and all these slots are taken, AddUser
        // drops further players from the display.
        for (int i = 0; i < 21; i++)
        {
            bcOtherPlayers.Add(new BCOtherPlayer());
        }

        // Created here rather than in Init because ClearUI reads both collections and runs from
        // Init and HideLayer.
        cacheUpdateInfo = new Dictionary<string, UserPlayingInfo>();

        lastGateBets = new Dictionary<int, List<int>>();
    }

    public override void StartLayer()
    {
        base.StartLayer();

        chatDatas = new List<ChatData>();

        txtVersion.text = Common.GetVersionGame();
    }

    public override void ShowLayer()
    {
        base.ShowLayer();

        // Subscribed while shown and removed in HideLayer, so balance updates reach this layer
        // only while it is visible and the handler is never added twice.
        Database.Instance.OnUserUpdateEvent += OnUserUpdateEvent;
    }

    public override void HideLayer()
    {
        base.HideLayer();

        Database.Instance.OnUserUpdateEvent -= OnUserUpdateEvent;

        uiGameChatController.ButtonCloseClickListener();

        // Clears seats, chips and round flags so the next Init starts from an empty table.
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
        LPopup.OpenPopup("THÔNG BÁO", $"Tính năng chụp ảnh báo lỗi sẽ được cập nhật ở phiên bản tiếp theo!", true);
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

        // Searches the lobby room; the reply arrives in OnUserFindResult, which hides this loading
        // indicator and opens the invite list.
        SFSSendFindUsersRequest(_sfs.RoomManager.GetRoomByName(ZoneName.Lobby.ToString()), 0);
    }

    public void ButtonSoundClickListener()
    {
        // Stores the negation of the saved sound flag, then redraws the button from the stored
        // value.
        Database.Instance.SaveMusic(!Database.Instance.dLocal.dLocalModel.isOffSound);

        Common.SetButtonSoundStatus(btSound);
    }

    /// <summary>
    /// Replays the previous round's per-gate totals. Example: lastGateBets {0:[10,50], 3:[100]}
    /// gives a sum of 160; with 200 already staked and maxBet 300, 360 exceeds the cap and the
    /// popup shows. Otherwise Bet sends 60 on gate 0 and 100 on gate 3.
    /// </summary>
    public void ButtonDatLaiClickListener()
    {
        double sum = 0;

        foreach (KeyValuePair<int, List<int>> pair in lastGateBets)
        {
            sum += pair.Value.Sum();
        }

        // Nothing to replay when no round was recorded or ClearUI has emptied the lists.
        if (sum <= 0)
        {
            return;
        }

        if (sum + uiUser.GetMoneyBeted() > maxBet)
        {
            LPopup.OpenPopupKhongDuocCuocQuaMucCuoc();

            return;
        }

        foreach (KeyValuePair<int, List<int>> pair in lastGateBets)
        {
            int value = pair.Value.Sum(a => a);

            // Each gate total is compared with the current coin on its own; a gate above it is
            // skipped without a message.
            if (value <= uiUser.userInfo.coin)
            {
                Bet(pair.Key, value);
            }
        }
    }

    public void ButtonHuyCuocClickListener()
    {
        SFSSendRoomExtensionRequest("unbet");
    }

    /// <summary>
    /// Stakes the current bets a second time. Example: 100 on gate 1 and 50 on gate 4 gives a sum
    /// of 150; the doubled 300 must not exceed maxBet, then 100 and 50 are sent again on those
    /// gates.
    /// </summary>
    public void ButtonDatGapDoiClickListener()
    {
        double sum = uiUser.GetMoneyBeted();

        if (sum <= 0)
        {
            return;
        }

        if (sum + sum > maxBet)
        {
            LPopup.OpenPopupKhongDuocCuocQuaMucCuoc();

            return;
        }

        foreach (KeyValuePair<int, List<BCPlayerChip>> pair in uiUser.gateChips)
        {
            int value = pair.Value.Sum(a => a.value);

            if (value <= uiUser.userInfo.coin)
            {
                Bet(pair.Key, value);
            }
        }
    }

    public void ButtonCloseClickListener()
    {
        LPopup.OpenPopupOutRoom(LeaveRoomListener);
    }

    /// <summary>
    /// Toggles the selection: clicking the selected chip clears it and hides the highlight,
    /// clicking another chip moves the highlight. HandleBet and HandleBetingState also call this to
    /// drop or restore a selection.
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
    /// Gate clicks do nothing until a chip is selected.
    /// </summary>
    public void ButtonGateClickListener(int indexGate)
    {
        if (xdChipItemSelected != null)
        {
            Bet(indexGate, xdChipItemSelected.value);
        }
    }

    /// <summary>
    /// Lists seated players first, then overflow players, for the player-list layer.
    /// </summary>
    public void ButtonViewOtherPlayerClickListener()
    {
        List<UserPlayingInfo> data = new List<UserPlayingInfo>();

        foreach (PlayerInGameBauCua pl in uiPlayers)
        {
            if (pl.userInfo != null)
            {
                data.Add(pl.userInfo);
            }
        }

        foreach (BCOtherPlayer pl in bcOtherPlayers)
        {
            if (pl.userInfo != null)
            {
                data.Add(pl.userInfo);
            }
        }

        LPlayerInGame layer = (LPlayerInGame)UILayerController.Instance.ShowLayer(UILayerKey.LPlayerInGame);

        layer.Init(data);
    }

    /// <summary>
    /// The room-master request needs coin of at least 100 times roomInfo.maxBet; for example a
    /// maxBet of 5000 needs 500000.
    /// </summary>
    public void ButtonLamChuongClickListener()
    {
        if (CanBeRoomMaster())
        {
            SFSSendRoomExtensionRequest("requestRoomMaster");
        }
        else
        {
            LPopup.OpenPopup("Thông báo", $"Cần tồi thiểu {Common.ConvertStringMoney(roomInfo.maxBet * 100)} để làm cái.", true);
        }
    }

    public void ButtonRefundClickListener(int indexGate)
    {
        SFSSendXocDiaRefundRequest(uiUser.userInfo.userName, indexGate);
    }
    #endregion

    #region Local Returns
    /// <summary>
    /// Popup callback, also called directly with true when the balance falls below the minimum bet.
    /// The room is left only after the server confirms the exit through OnUserExitRoomResponse.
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
    /// Runs when the server reports the user's own exit: stops listening, closes this layer and
    /// reloads the lobby using the room id.
    /// </summary>
    private void LeaveRoomServerKick(bool isOk)
    {
        if (isOk)
        {
            RemoveListener();

            Close();

            LLobby layer = UILayerController.Instance.GetLayer<LLobby>();

            layer.ReloadLobby(room.Id);
        }
    }

    /// <summary>
    /// Confirmation from the disconnect popup; listeners are removed before disconnecting so no
    /// handler here runs afterwards.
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

    private void OnCountDownComplete()
    {
    }
    #endregion

    #region Handle SmartFox Response

    /// <summary>
    /// A response carrying success=false ends here after an optional error notice, so the handlers
    /// below see only responses where success is true or absent.
    /// </summary>
    protected override void OnExtensionResponse(BaseEvent resData)
    {
        SFSObject sfsObject = (SFSObject)resData.Params["params"];

        string cmd = sfsObject.GetUtfString("command");

        // Check for success.
        if (sfsObject.ContainsKey("success"))
        {
            bool success = sfsObject.GetBool("success");

            if (!success)
            {
                string description = sfsObject.GetUtfString("description");
                // An empty description drops the failure without any notice.
                if (!string.IsNullOrEmpty(description))
                {
                    NotifyController.Instance.Init(description, NotifyController.TypeNotify.Error);
                }

                return;
            }
        }

        // Commands not listed here are ignored.
        switch (cmd)
        {
            case "didEnter":
                HandleDidEnterEvent(sfsObject);
                break;
            case "coinsThrowingState":
                HandleCoinThrowState(sfsObject);
                break;
            case "bettingState":
                HandleBetingState(sfsObject);
                break;
            case "refundState":
                HandleRefundState(sfsObject);
                break;
            case "resultsState":
                HandleResultState(sfsObject);
                break;
            case "gameResult":
                HandleGameResult(sfsObject);
                break;
            case "bet":
                HandleBet(sfsObject);
                break;
            case "unbet":
                HandleUnBet(sfsObject);
                break;
            case "unBetSuccess":
                HandleUnBetSuccess(sfsObject);
                break;
        }
    }

    protected override void OnPrivateMessageEvent(BaseEvent resData)
    {
        SFSObject sfsObject = new SFSObject();

        string cmd = string.Empty;

        if (resData.Params.Contains("data"))
        {
            sfsObject = (SFSObject)resData.Params["data"];
        }

        if (sfsObject.ContainsKey("command"))
        {
            cmd = sfsObject.GetUtfString("command");
        }
    }

    protected override void OnPublicMessageEvent(BaseEvent resData)
    {
        Room room = (Room)resData.Params["room"];

        // Both name and id must match this room before any public message is handled.
        if (!room.Name.Equals(this.room.Name) || room.Id != this.room.Id)
        {
            return;
        }

        SFSObject sfsObject = (SFSObject)resData.Params["data"];

        switch (sfsObject.GetUtfString("command"))
        {
            case "chat":
                HandleChat(sfsObject);
                break;
        }
    }

    protected override void OnUserFindResult(BaseEvent resData)
    {
        UILayerController.Instance.HideLoading();

        List<User> users = new List<User>();

        // Falls back to an empty list so the invite layer still opens when the search returns no
        // users key.
        if (resData.Params.Contains("users"))
        {
            users = (List<User>)resData.Params["users"];
        }

        LInviteGame layer = (LInviteGame)UILayerController.Instance.ShowLayer(UILayerKey.LInviteGame);

        layer.Init(this, users, uiUser.userInfo, room, roomInfo);
    }

    protected override void OnUserEnterRoomResponse(BaseEvent resData)
    {
        UserPlayingInfo info = new UserPlayingInfo((SFSUser)resData.Params["user"]);

        // AddUser places the newcomer as the local user, in the first free seat, or in the first
        // empty overflow slot.
        AddUser(info);
    }

    /// <summary>
    /// A user leaving the room is freed from their seat or overflow slot, chips included; the local
    /// user's own exit instead returns to the lobby.
    /// </summary>
    protected override void OnUserExitRoomResponse(BaseEvent resData)
    {
        SFSUser user = (SFSUser)resData.Params["user"];

        UserPlayingInfo info = new UserPlayingInfo(user);

        if (user.IsItMe)
        {
            if (!beKicked)
            {
                UILayerController.Instance.HideLoading();

                LeaveRoomServerKick(true);
            }
        }
        else
        {
            DeleteUser(info.userName);
        }
    }

    protected override void OnUserVariablesUpdateEvent(BaseEvent resData)
    {
        if (!resData.Params.Contains("user"))
        {
            return;
        }

        SFSUser user = (SFSUser)resData.Params["user"];

        UserPlayingInfo info = new UserPlayingInfo(user);

        // The first update for a name stores the new object, and later ones merge into it through
        // UpdateInfo, so the entry holds the combined data.
        if (cacheUpdateInfo.ContainsKey(info.userName))
        {
            cacheUpdateInfo[info.userName].UpdateInfo(info);
        }
        else
        {
            cacheUpdateInfo.Add(info.userName, info);
        }

        // Pushes the merged data to Database, which raises OnUserUpdateEvent when the layer is
        // shown.
        Database.Instance.UpdateUserInfo(cacheUpdateInfo[info.userName]);
    }

    protected override void OnRoomVariablesUpdateEvent(BaseEvent resData)
    {
        if (resData.Params.Contains("changedVars"))
        {
            List<string> changedVars = (List<string>)resData.Params["changedVars"];

            if (changedVars.Contains("gameInfo") && room.ContainsVariable("gameInfo"))
            {
                SFSObject roomVar = (SFSObject)room.GetVariable("gameInfo").GetSFSObjectValue();

                if (roomVar.ContainsKey("gameState"))
                {
                    HandleGameStateUpdateEvent(roomVar);
                }
            }
        }
    }

    protected override void OnConnectionLostResponse(BaseEvent resData)
    {
        LPopup.OpenPopupDisconnect(CloseConnection);
    }

    /// <summary>
    /// Shows the balance with the current stake removed, clamped at zero. Example: coin 1000 with
    /// 300 on the table shows 700; coin 200 with 300 staked shows 0. Data equal to the cached entry
    /// for that name is skipped.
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

    #region Main Transaction
    /// <summary>
    /// Order matters: the connection is set up before listeners are added, and ClearUI runs before
    /// the new room is assigned so chips and seats from any earlier room are gone first.
    /// </summary>
    public void Init(SmartFox server, Room curRoom, GameClientData game, ESRoomDetail roomInfo)
    {
        SFSInit(server);    // Khởi tạo đối tượng connect tới smartfox

        AddListener();  // Thêm các sự kiện xử lý

        ClearUI();  // Xóa UI trước khi vào

        // Gán dữ liệu
        room = curRoom;

        gameClientData = game;

        this.roomInfo = roomInfo;

        playerInfos = Common.GetUserInCurrentRoom(room);

        // Clear dữ liệu cũ nếu có
        chatDatas = new List<ChatData>();

        // Cập nhật các thông tin room mới

        Common.SetButtonSoundStatus(btSound);

        maxBet = roomInfo.maxBet;

        txtSoPhong.text = $"Số phòng: {room.Id}";

        txtGoldCuoc.text = $"Mức cược: {Common.ConvertSubMoneyString(roomInfo.minBet, 3)} - {Common.ConvertSubMoneyString(roomInfo.maxBet, 3)}";

        txtId.gameObject.SetActive(false);

        for (int i = 0; i < xdChipItems.Count; i++)
        {
            // Needs at least as many chipType entries as chip buttons, each an integer string;
            // int.Parse throws otherwise.
            xdChipItems[i].Init(i, int.Parse(roomInfo.chipType[i]));
        }

        StartCoroutine(SendHeartBeat());

        // Show thông tin player mới
        ShowPlayer();

        // Chip values and seats are set up before the buttons check their tab state.
        xoButtons.ForEach(a =>
        {
            a.CheckTab();
        });
    }

    private void ShowPlayer()
    {
        foreach (var pl in playerInfos)
        {
            AddUser(pl);
        }
    }

    /// <summary>
    /// The entry whose name matches the stored uid becomes the local user and refreshes Database;
    /// others take the first free seat, then the first overflow slot with no userInfo, and are left
    /// out when both are full.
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
            PlayerInGameBauCua item = Common.FindObjectInActive(uiPlayers);

            if (item != null)
            {
                item.Init(uInfoTemp, room, xoChipPool);
            }
            else
            {
                BCOtherPlayer otherPlayer = bcOtherPlayers.FirstOrDefault(a => a.userInfo == null);

                if (otherPlayer != null)
                {
                    otherPlayer.Init(uInfoTemp, room, xoChipPool);
                }
            }
        }
    }

    /// <summary>
    /// Chips are returned to the pool before the seat or slot is cleared, so none stay on the table
    /// for a user who has left.
    /// </summary>
    private void DeleteUser(string username)
    {
        PlayerInGameBauCua player = Common.GetPlayerInGame(uiPlayers, username);

        if (player != null)
        {
            player.GiveBackChip();

            player.ClearUI();
        }
        else
        {
            BCOtherPlayer otherPlayer = GetOtherPlayerByUserName(username);

            if (otherPlayer != null)
            {
                otherPlayer.GiveBackChip();

                otherPlayer.ResetPlayer();
            }
        }
    }

    /// <summary>
    /// Fills each inactive seat with the first overflow player and frees that slot; the loop stops
    /// once no overflow player is left.
    /// </summary>
    private void SwapPlayerToTable()
    {
        foreach (var uiPlayer in uiPlayers)
        {
            if (uiPlayer.gameObject.activeSelf)
            {
                continue;
            }

            BCOtherPlayer otherPlayer = bcOtherPlayers.FirstOrDefault(a => a.userInfo != null);

            if (otherPlayer != null)
            {
                uiPlayer.Init(otherPlayer.userInfo, room, xoChipPool);

                otherPlayer.ResetPlayer();
            }
            else
            {
                return;
            }
        }
    }

    private void ShowNotify(string str)
    {
        txtNotify.text = str;

        gNotify.SetActive(true);
    }

    /// <summary>
    /// Resets round flags, selection, gates, chip pool and every seat; lastGateBets keeps its keys
    /// but loses its values.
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

        foreach (KeyValuePair<int, List<int>> pair in lastGateBets)
        {
            pair.Value.Clear();
        }

        bcGates.ForEach(a =>
        {
            a.Clear();
        });

        gNotify.SetActive(false);

        gClock.SetActive(false);

        xoChipPool.GiveBackAll();

        uiUser.ClearUI();

        uiPlayers.ForEach(a =>
        {
            a.ClearUI();
        });

        bcOtherPlayers.ForEach(a =>
        {
            a.ResetPlayer();
        });

        xoXocDia.gameObject.SetActive(false);
    }
    #endregion

    #region Tools
    private void DisableAllAction()
    {
        xdChipItems.ForEach(a =>
        {
            a.Clear();
        });

        xdChipItemSelected = null;

        gChipSelected.SetActive(false);

        btDatGapDoi.XOInteractable = false;
        btDatLai.XOInteractable = false;
        btHuyCuoc.XOInteractable = false;
    }

    /// <summary>
    /// Each chip checks itself against the current coin, while the three bet buttons are enabled
    /// unconditionally because their own handlers check the cap and balance.
    /// </summary>
    private void CalculationChipCanUse()
    {
        xdChipItems.ForEach(a =>
        {
            a.ValidateChip(uiUser.userInfo.coin);
        });

        btDatGapDoi.XOInteractable = true;
        btDatLai.XOInteractable = true;
        btHuyCuoc.XOInteractable = true;
    }

    private bool CanBeRoomMaster()
    {
        double moneyMinRoomMaster = roomInfo.maxBet * 100;

        return uiUser.userInfo.coin >= moneyMinRoomMaster;
    }

    /// <summary>
    /// Checks the cap first, then the coin. Example: 400 staked, maxBet 500, a 200 bet gives 600
    /// and opens the popup; a 100 bet with coin 80 shows the not-enough-money notice. Nothing
    /// changes locally until the server echoes the bet.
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
    /// Greedy split from the largest chip down. Example: chips 10, 50, 100, 500 and value 660 give
    /// 500, 100, 50, 10. A remainder smaller than the smallest chip gets no chip; 665 gives the
    /// same four chips.
    /// </summary>
    private List<int> GetChipValues(int value)
    {
        List<int> result = new List<int>();

        for (int i = xdChipItems.Count - 1; i >= 0; i--)
        {
            int chipValue = xdChipItems[i].value;

            int amount = value / chipValue;

            value %= chipValue;

            if (amount > 0)
            {
                result.AddRange(Enumerable.Repeat(chipValue, amount));
            }
        }

        return result;
    }

    private BCOtherPlayer GetOtherPlayerByUserName(string username)
    {
        return bcOtherPlayers.FirstOrDefault(a => a.userInfo != null && a.userInfo.userName.Equals(username));
    }
    #endregion

    #region Handle Server Response
    private void HandleDeleteUser(string username)
    {
        DeleteUser(username);
    }

    private void HandleGameStateUpdateEvent(SFSObject sfo)
    {
    }

    private void HandleDidEnterEvent(SFSObject sfo)
    {
    }

    /// <summary>
    /// Draws a confirmed bet from any player. Bet data comes either nested under "betInfo" or at
    /// the top level, and betType is used directly as the gate index.
    /// </summary>
    private void HandleBet(SFSObject sfo)
    {
        bool success = sfo.GetBool("success");

        if (!success)
        {
            return;
        }

        int betType = 0;

        int betValue = 0;

        string username = sfo.GetUtfString("userName");

        if (sfo.ContainsKey("betInfo"))
        {
            SFSObject betObj = (SFSObject)sfo.GetSFSObject("betInfo");

            betType = betObj.GetInt("betType");

            betValue = betObj.GetInt("betValue");
        }
        else
        {
            betType = sfo.GetInt("betType");

            betValue = sfo.GetInt("betValue");
        }

        int index = xdChipItems.FindIndex(a => a.value == betValue);

        UIBCGate gate = bcGates[betType];

        List<int> chipValues = new List<int>();

        // An amount equal to a chip value is drawn as that single chip; any other amount is split
        // by GetChipValues.
        if (index >= 0)
        {
            chipValues.Add(betValue);
        }
        else
        {
            chipValues = GetChipValues(betValue);
        }

        if (uiUser.userInfo.userName.Equals(username))
        {
            uiUser.Bet(chipValues, xdChipItems, betType, gate, transChipMove, null, true);

            // After the local user's own bet, the chips are validated against the remaining coin,
            // and a selected chip that can no longer be chosen is deselected by clicking it again.
            CalculationChipCanUse();

            if (xdChipItemSelected != null && !xdChipItemSelected.CanSelect())
            {
                ButtonChipClickListener(xdChipItemSelected.index);
            }
        }
        else
        {
            PlayerInGameBauCua playingPlayer = Common.GetPlayerInGame(uiPlayers, username);

            if (playingPlayer != null)
            {
                playingPlayer.Bet(chipValues, xdChipItems, betType, gate, transChipMove, null, false);
            }
            else
            {
                // Bets from users with neither a seat nor an overflow slot are not drawn.
                BCOtherPlayer otherPlayer = GetOtherPlayerByUserName(username);

                if (otherPlayer != null)
                {
                    otherPlayer.Bet(chipValues, xdChipItems, betType, gate, transChipMove, gOtherPlayer.transform);
                }
            }
        }
    }

    private void HandleUnBet(SFSObject sfo)
    {
        bool success = sfo.GetBool("success");

        if (!success)
        {
            return;
        }

        string username = sfo.GetUtfString("userName");

        if (uiUser.userInfo.userName.Equals(username))
        {
            AudioController.Instance.PlayAudio("xd_unbet");

            uiUser.UnBet(transChipMove);
        }
        else
        {
            PlayerInGameBauCua player = Common.GetPlayerInGame(uiPlayers, username);

            if (player != null)
            {
                AudioController.Instance.PlayAudio("xd_unbet");

                player.UnBet(transChipMove);
            }
            else
            {
                BCOtherPlayer otherPlayer = GetOtherPlayerByUserName(username);

                if (otherPlayer != null)
                {
                    AudioController.Instance.PlayAudio("xd_unbet");

                    otherPlayer.UnBet(transChipMove);
                }
            }
        }

        // Every gate redraws its chips after a player's chips are removed.
        bcGates.ForEach(a =>
        {
            a.ReShowChip();
        });
    }

    /// <summary>
    /// Start of a new round. A balance below the minimum bet leaves the room and skips the reset
    /// below.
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

        bcGates.ForEach(a =>
        {
            a.Clear();
        });

        xoChipPool.GiveBackAll();

        // Gates are emptied and the chip pool reclaimed before overflow players are moved into
        // empty seats.
        SwapPlayerToTable();

        // Updates cached during the previous round are applied now; overflow players only have
        // their userInfo merged, and the cache is then emptied for the new round.
        if (cacheUpdateInfo.ContainsKey(uiUser.userInfo.userName))
        {
            uiUser.UpdateUserInfo(cacheUpdateInfo[uiUser.userInfo.userName]);
        }

        foreach (var pl in uiPlayers)
        {
            if (pl.userInfo != null && cacheUpdateInfo.ContainsKey(pl.userInfo.userName))
            {
                pl.UpdateUserInfo(cacheUpdateInfo[pl.userInfo.userName]);
            }
        }

        foreach (var pl in bcOtherPlayers)
        {
            if (pl.userInfo != null && cacheUpdateInfo.ContainsKey(pl.userInfo.userName))
            {
                pl.userInfo.UpdateInfo(cacheUpdateInfo[pl.userInfo.userName]);
            }
        }

        cacheUpdateInfo.Clear();

        gNotify.SetActive(false);

        gClock.SetActive(false);

        xoXocDia.gameObject.SetActive(false);
    }

    /// <summary>
    /// Enables betting only when this client saw the round start. The cached chip is reselected
    /// only if its gHide object is not active.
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

        // leaveSecond is in milliseconds; 15000 gives a countdown of 15000/1000 - 0.8 = 14.2
        // seconds.
        float leaveSecond = sfo.GetInt("leaveSecond");

        gClock.SetActive(true);

        xoCountDown.Init((leaveSecond / 1000) - 0.8f);

        xoCountDown.StartCountDown();
    }

    private void HandleRefundState(SFSObject sfo)
    {
        // The selection is cached before DisableAllAction clears it, so HandleBetingState can
        // restore it next round.
        cacheIndexChipSelected = xdChipItemSelected != null ? xdChipItemSelected.index : -1;

        DisableAllAction();

        xoXocDia.gameObject.SetActive(true);

        xoXocDia.XocDia();

        float leaveSecond = sfo.GetInt("leaveSecond");

        ShowNotify($"Nhà cái dừng đặt cược");

        gClock.SetActive(true);

        xoCountDown.Init((leaveSecond / 1000) - 0.8f);

        xoCountDown.StartCountDown();
    }

    private void HandleUnBetSuccess(SFSObject sfo)
    {
        AudioController.Instance.PlayAudio("xd_unbet");

        uiUser.UnBet(transChipMove);

        isRefundSuccess = true;

        ShowNotify("Số dư GO của bạn không đủ để đặt cược");

        // The new balance arrives as a string and is parsed as an int; a non-numeric value throws.
        int coin = int.Parse(sfo.GetUtfString("money"));

        uiUser.userInfo.UpdateMoney(coin);

        uiUser.ShowTextCoin(coin);
    }

    private void HandleResultState(SFSObject sfo)
    {
        xoCountDown.StopCountDown();

        gClock.SetActive(false);

        SFSObject gameInfo = (SFSObject)sfo.GetSFSObject("gameInfo");

        SFSObject banker = (SFSObject)gameInfo.GetSFSObject("banker");

        int bankerMoneyAdd = banker.GetInt("moneyAdd");

        // resultIndex holds the winning gate indices; they drive both the dice display and the
        // payout coroutine.
        List<int> resultIndex = gameInfo.GetIntArray("resultIndex").ToList();

        xoXocDia.SetDice(resultIndex);

        xoXocDia.MoBat();

        // The notice is hidden unless an unbet success just set it, in which case it stays this
        // once and the flag is reset.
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
    /// Result animation. It records the user's bets for re-betting, waits for the reveal, sends
    /// losing gates' chips to the banker, waits, sends payout clones from the banker to winning
    /// gates, moves ownerless winning chips in from gBack, then lets every player collect. Results
    /// appear only if a "gameResult" response has already set esResult.
    /// </summary>
    private IEnumerator RunResultState(List<int> resultIndex, int bankerMoneyAdd)
    {
        uiUser.LoadLastBet(lastGateBets);

        yield return new WaitForSeconds(2f);

        xoXocDia.gameObject.SetActive(false);

        AudioController.Instance.PlayAudio("xd_unbet");

        double coin = 0;

        for (int i = 0; i < bcGates.Count; i++)
        {
            if (!resultIndex.Contains(i))
            {
                foreach (var chip in bcGates[i].chips)
                {
                    coin += chip.value;

                    chip.MoveWithTopToHide(transChipMove, gNhaCai.transform.position);
                }

                // The lists of losing gates are emptied, so the later passes only see chips on
                // winning gates.
                bcGates[i].chips.Clear();

                bcGates[i].ShowLose();
            }
            else
            {
                bcGates[i].ShowWin();
            }
        }

        yield return new WaitForSeconds(0.4f);

        yield return new WaitForSeconds(1f);

        AudioController.Instance.PlayAudio("xd_unbet");

        for (int i = 0; i < bcGates.Count; i++)
        {
            if (resultIndex.Contains(i))
            {
                foreach (var chip in bcGates[i].chips)
                {
                    chip.CreateCloneAndShow(transChipMove, gNhaCai.transform.position);
                }
            } 
        }

        yield return new WaitForSeconds(1.2f);

        AudioController.Instance.PlayAudio("xd_unbet");

        List<BCPlayerChip> aloneChips = new List<BCPlayerChip>();

        for (int i = 0; i < bcGates.Count; i++)
        {
            if (!resultIndex.Contains(i))
            {
                continue;
            }

            foreach (var chip in bcGates[i].chips)
            {
                // Chips owned by neither a seated nor an overflow player are moved separately from
                // the gBack position.
                if (chip.uiPlayer == null && chip.otherPlayer == null)
                {
                    aloneChips.Add(chip);
                }
            }
        }

        if (aloneChips.Count > 0)
        {
            // false sorts before true, so chips without a chipItem come first; the position i is
            // passed to MoveGameWin.
            aloneChips = aloneChips.OrderBy(a => a.chipItem != null).ToList();

            for (int i = 0; i < aloneChips.Count; i++)
            {
                aloneChips[i].posStart = gBack.transform.position;

                aloneChips[i].MoveGameWin(i, transChipMove);
            }
        }

        uiUser.CollectWinChip(resultIndex, transChipMove);

        uiPlayers.ForEach(a =>
        {
            a.CollectWinChip(resultIndex, transChipMove);
        });

        bcOtherPlayers.ForEach(a =>
        {
            a.CollectWinChip(resultIndex, transChipMove);
        });

        yield return new WaitForSeconds(0.5f);
        
        uiTDNhaCai.Init(bankerMoneyAdd);

        // esResult is cleared at each coin-throwing state, so results are shown only when this
        // round's gameResult has arrived by now.
        if (esResult != null)
        {
            uiUser.ShowGameResult(esResult.GetResultByUserName(uiUser.userInfo.userName));

            foreach (var player in uiPlayers)
            {
                if (player.gameObject.activeSelf && player.userInfo != null)
                {
                    player.ShowGameResult(esResult.GetResultByUserName(player.userInfo.userName));
                }
            }

            foreach (var player in bcOtherPlayers)
            {
                if (player.userInfo != null)
                {
                    player.ShowGameResult(esResult.GetResultByUserName(player.userInfo.userName));
                }
            }
        }
    }

    private void HandleGameResult(SFSObject sfo)
    {
        // Only stored here; RunResultState reads it after its animations.
        esResult = new ESBCGameResult(sfo);
    }

    /// <summary>
    /// Every message is kept for the chat window. The local user and seated players get a bubble,
    /// and anyone else goes to the shared line with their display name.
    /// </summary>
    private void HandleChat(SFSObject sfo)
    {
        ChatData data = new ChatData(sfo);

        chatDatas.Add(data);

        if (data.userName.Equals(uiUser.userInfo.userName))
        {
            uiUser.ShowChat(data.chat);
        }
        else
        {
            PlayerInGameBauCua player = Common.GetPlayerInGame(uiPlayers, data.userName);

            if (player == null)
            {
                uiOtherPlayerChat.Init($"{data.displayName}: {data.chat}");
            }
            else
            {
                player.ShowChat(data.chat);
            }
        }

        // The open chat window is updated live; a closed one gets the full list from chatDatas
        // when opened.
        if (uiGameChatController.gameObject.activeSelf)
        {
            uiGameChatController.AddChat(data);
        }
    }
    #endregion
}
