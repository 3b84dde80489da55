/*
 * Runs the client side of one card-game room over a SmartFox connection: it seats players from the
 * server's playing info, reacts to extension commands for dealing, sorting, the several game-over
 * kinds, kicks and room locks, and lets the local player place thirteen cards into slots before
 * sending their ids. Init has to run first, since it registers the listeners and asks for the
 * playing info; most handlers ignore input until HandlePlayingInfo sets loadPlayerDone. The slot
 * array cardSelecteds is filled by CardSelected and by the drag-swap methods, and read by the
 * finish, re-sort and game-over code. Each game-over handler stores one result object and runs a
 * coroutine, which ends in ShowGameOverPopup; that builds the result rows, applies user-info
 * updates cached during the round and calls ResetData for the next round.
 */
using System.Collections.Generic;
using Sfs2X;
using Sfs2X.Core;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System;
using Sfs2X.Entities;
using UnityEngine.SceneManagement;
using Sfs2X.Entities.Data;
using System.Collections;
using Sfs2X.Entities.Variables;

/// <summary>
/// Room layer whose overridden UILayerSmartfox hooks receive the SmartFox events; every server
/// reply is routed through OnExtensionResponse.
/// </summary>
public class LGameMauBinh : UILayerSmartfox
{
    [Header("--------------------------------------------------")]
    //Player
    [Space(40)]
    public PlayerInGameMauBinh uiUser;
    /// <summary>
    /// Seat pool for the other users: HandlePlayingInfo fills it in room-user order, and
    /// OnUserEnterRoomResponse takes the first inactive seat.
    /// </summary>
    public List<PlayerInGameMauBinh> uiPlayers;

    //Chat
    [Space(10)]
    public UIGameChatController uiGameChatController;

    //Hu
    [Space(10)]
    public XOHuCommon xoHu;

    //Help
    [Space(10)]
    public UIBinhHelp uiHelp;

    //Popup
    public BgUserClick uiUserInfo;

    //count down
    [Space(10)]
    public XOCountDown xoCountDown;

    /// <summary>
    /// Init calls CheckTab on each of these.
    /// </summary>
    public List<XOControlButton> xoButtons;

    //Button
    [Space(10)]
    public XOButton btSortCard;
    public XOButton btFinish;
    public XOButton btInvite;
    public XOButton btLockRoom;
    public XOButton btSound;

    //Text
    [Space(10)]
    public Text txtSoPhong;
    public Text txtGoldCuoc;
    public Text txtId;
    public Text txtVersion;

    [Space(10)]
    public GameObject gButtonReady;
    public GameObject gButtonStart;
    public GameObject gButtonFinish;
    public GameObject gButtonXepLai;
    public GameObject gCapReadyText;
    public GameObject gMyReady;
    public GameObject gGroupCardSort;

    //Card
    [Space(10)]
    public Transform transCardAppear;
    public Transform transCardMove;
    /// <summary>
    /// Thirteen slot targets; card cardSelecteds[i] is always moved to transCardSorts[i], so both
    /// share one index.
    /// </summary>
    public List<Transform> transCardSorts;

    //Xoc dia
    [Space(10), Header("Xoc Dia")]
    public BatDia dicing;
    public Text txtDicing;
    public GameObject gDicing;

    //Other
    private SortCard.TypeSord typeSord;
    private bool isRoomLock;
    private ESUserPlayer gameData;
    private Room room;
    private GameClientData gameClientData;
    private ESRoomDetail esRoomDetail;
    private List<ChatData> chatDatas;
    /// <summary>
    /// Thirteen arrangement slots, where null means empty. Every replacement creates a new array,
    /// and nothing ever resizes it.
    /// </summary>
    private CardItem[] cardSelecteds;
    /// <summary>
    /// Ids in slot order, built by ButtonFinishClickListener and sent again with isSort false by
    /// ButtonXepLaiClickListener.
    /// </summary>
    private int[] idCardSelecteds;
    /// <summary>
    /// Card being dragged and the card it is hovering over; a swap happens only when both are set
    /// at release.
    /// </summary>
    private CardItem cardDrag;
    private CardItem cardDragTo;

    private ConfigMauBinh config;
    /// <summary>
    /// At most one of these three is set per round, and it picks the row builder in
    /// ShowGameOverPopup; ResetData nulls all three.
    /// </summary>
    private ESBinhGameOver esGameOver;
    private ESBinhGameOverWhiteWin esWhiteWin;
    private ESBinhGameOverSpecial esGameOverSpecial;

    /// <summary>
    /// Set by HandlePlayingInfo and cleared by ClearUI; until it is set, room and game events are
    /// ignored because no seats exist yet.
    /// </summary>
    private bool loadPlayerDone;
    /// <summary>
    /// Marks that leaving was forced. OnLayerOpenDone acts on it when the kick came during the open
    /// animation, and it stops the self-exit handler from leaving a second time.
    /// </summary>
    private bool beKicked;
    private bool isPlaying;
    /// <summary>
    /// True during the dealing wait in WaitDealDone, and CardSelected ignores clicks while it is
    /// set.
    /// </summary>
    private bool isDealCard;

    /// <summary>
    /// Text shown after a forced leave; an empty value shows nothing.
    /// </summary>
    private string accessDeniedMesage;

    /// <summary>
    /// Latest known info per userName. Updates are merged here during play and only pushed to the
    /// seats at game over, when the dictionary is cleared.
    /// </summary>
    private Dictionary<string, UserPlayingInfo> cacheUpdateInfo;
    /// <summary>
    /// The last arrangement sent, in slot order. The shown code only leaves it holding zero or
    /// thirteen cards.
    /// </summary>
    private List<CardItem> cacheCardFinishs = new List<CardItem>();

    public void Awake()
    {
        // Loads the rule config from a text asset once. Help, white-win names and the game-over
        // rows all read it.
        TextAsset asset = Common.LoadTextAsset("Data/MauBinhConfig");
        this.config = JsonUtility.FromJson<ConfigMauBinh>(asset.text);
    }

    public override void StartLayer()
    {
        base.StartLayer();
        // ClearUI clears this dictionary, so it needs to exist before Init or HideLayer runs.
        cacheUpdateInfo = new Dictionary<string, UserPlayingInfo>();
        cardSelecteds = new CardItem[13];
        chatDatas = new List<ChatData>();
        txtVersion.text = Common.GetVersionGame();
    }

    public override void ShowLayer()
    {
        base.ShowLayer();
        // Subscribed here and removed in HideLayer, so a hidden layer stops receiving user
        // updates.
        Database.Instance.OnUserUpdateEvent += OnUserUpdateEvent;
    }

    public override void OnLayerOpenDone()
    {
        base.OnLayerOpenDone();
        // A kick or denial that arrives while the layer is still animating open only sets
        // beKicked, and the leave is carried out here.
        if (beKicked)
        {
            LeaveRoomServerKick(true);
        }
    }

    public override void HideLayer()
    {
        base.HideLayer();
        Database.Instance.OnUserUpdateEvent -= OnUserUpdateEvent;
        this.uiGameChatController.ButtonCloseClickListener();
        // Resets seats, flags and slots so the next Init starts from a blank table.
        ClearUI();
    }

    protected override void AddListener()
    {
        base.AddListener();
        // When the countdown runs out, the current arrangement is finished automatically; the
        // listener is removed in RemoveListener.
        this.xoCountDown.OnCountDownComplete += OnCountDownComplete;
    }

    protected override void RemoveListener()
    {
        base.RemoveListener();
        this.xoCountDown.OnCountDownComplete -= OnCountDownComplete;
    }

    #region Button Event
    public void ButtonLockClickListener()
    {
        // Only the captain may toggle the lock. The local state and button change later, when the
        // server answers with a lock or unlock command.
        if (uiUser.isCaptain)
        {
            SFSSendLockRoomRequest(!gameData.isLock);
        }
    }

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
        this.uiGameChatController.Init(this, this.chatDatas, this.room);
    }

    public void ButtonInviteClickListener()
    {
        if (!uiUser.isCaptain)
        {
            return;
        }

        // The loading indicator is hidden again in OnUserFindResult.
        UILayerController.Instance.ShowLoading();
        // Searches the lobby room, passing the table's minimum money from the room detail.
        SFSSendFindUsersRequest(this._sfs.RoomManager.GetRoomByName("Lobby"), esRoomDetail.GetMinMoney());
    }

    public void ButtonSoundClickListener()
    {
        // Flips the stored sound-off flag, then redraws the button from it.
        Database.Instance.SaveMusic(!Database.Instance.dLocal.dLocalModel.isOffSound);
        Common.SetButtonSoundStatus(this.btSound);
    }

    public void ButtonReadyClickListener()
    {
        SFSSendIAmReadyRequest(true);
    }

    /// <summary>
    /// Each click switches the sort mode and lays the whole hand out again in the new order. It
    /// also empties every slot, so any partial arrangement is lost.
    /// </summary>
    public void ButtonSortClickListener()
    {
        if (!uiUser.CanSortCard())
        {
            return;
        }

        this.typeSord = this.typeSord == SortCard.TypeSord.Value ? SortCard.TypeSord.Type : SortCard.TypeSord.Value;
        if (this.typeSord == SortCard.TypeSord.Value)
        {
            // Cards are ordered by sort value from high to low, grouped by that value, and then
            // the groups are ordered by size from large to small. Because LINQ ordering is stable,
            // groups of equal size stay from high to low. For example, a triple of 5s comes before
            // a pair of 9s, which comes before the single cards, highest first.
            var groups = (from cardItem in uiUser.cards
                          orderby cardItem.idSortValue descending
                          group cardItem by cardItem.idSortValue
                into g
                          orderby g.Count() descending
                          select g);

            List<CardItem> sorted = new List<CardItem>();
            foreach (var valueGroup in groups)
            {
                sorted.AddRange(valueGroup.ToList());
            }
            uiUser.cards = sorted;
        }
        else
        {
            // In Type mode, the card's own comparison decides the order.
            this.uiUser.cards.Sort((c1, c2) => { return c1.CompareTo(c2, this.typeSord); });
        }

        // Slots are emptied, and every card in the hand, slotted ones included, is moved to deal
        // position i to match its new index.
        this.cardSelecteds = new CardItem[13];
        for (int i = 0; i < uiUser.cards.Count; i++)
        {
            this.uiUser.cards[i].MoveSort(this.uiUser.uiConfig.tranDealCards[i]);
            this.uiUser.cards[i].ResetCard();
        }
    }

    public void ButtonFinishClickListener()
    {
        // Clearing the target first makes the cancel below send a card that is still being dragged
        // back to its old parent, with no swap.
        this.cardDragTo = null;
        OnCardDeSelectToEndMove(this.cardDrag);
        // A fresh array is built on each finish, so the one sent earlier is not changed
        // afterwards.
        this.idCardSelecteds = new int[13];
        // All thirteen slots are filled: send them in slot order and remember them, in place of an
        // earlier arrangement, so a later timeout can resend the same one.
        if (this.cardSelecteds.All(a => a != null))
        {
            this.cacheCardFinishs.Clear();
            for (int i = 0; i < this.cardSelecteds.Length; i++)
            {
                this.idCardSelecteds[i] = this.cardSelecteds[i].id;
                this.cacheCardFinishs.Add(this.cardSelecteds[i]);
                this.cardSelecteds[i].DisableEventAction();
            }
        }
        else if (this.cacheCardFinishs.Count == 13)
        {
            for (int i = 0; i < this.cacheCardFinishs.Count; i++)
            {
                this.cardSelecteds[i] = this.cacheCardFinishs[i];
                this.idCardSelecteds[i] = this.cardSelecteds[i].id;
                this.cardSelecteds[i].MoveSortWithTop(this.transCardSorts[i], this.transCardMove);
                this.cardSelecteds[i].isChose = true;
                this.cardSelecteds[i].DisableEventAction();
            }
        }
        else
        {
            for (int i = 0; i < this.cardSelecteds.Length; i++)
            {
                if (this.cardSelecteds[i] != null)
                {
                    this.idCardSelecteds[i] = this.cardSelecteds[i].id;
                    this.cacheCardFinishs.Add(this.cardSelecteds[i]);
                }
                else
                {
                    this.cardSelecteds[i] = this.uiUser.cards.FirstOrDefault(a => !a.isChose);
                    this.idCardSelecteds[i] = this.cardSelecteds[i].id;
                    this.cardSelecteds[i].MoveSortWithTop(this.transCardSorts[i], this.transCardMove);
                    // Marking the card as chosen keeps the next empty slot from picking the same
                    // card.
                    this.cardSelecteds[i].isChose = true;
                    this.cacheCardFinishs.Add(this.cardSelecteds[i]);
                }

                this.cardSelecteds[i].DisableEventAction();
            }
        }

        // isSort true reports a finished arrangement; the server's sortFinish echo then switches
        // the buttons.
        SFSSendMauBinhSortFinishRequest(uiUser.player.userName, true, this.idCardSelecteds);
    }

    /// <summary>
    /// Undoes a finish. It expects every slot to be filled, as it is after a finish. It tells the
    /// server isSort false with the previous ids, returns each slotted card to its own hand
    /// position, and keeps cacheCardFinishs so a timeout can send the same order again.
    /// </summary>
    public void ButtonXepLaiClickListener()
    {
        SFSSendMauBinhSortFinishRequest(uiUser.player.userName, false, this.idCardSelecteds);
        for (int i = 0; i < cardSelecteds.Length; i++)
        {
            int handIndex = this.uiUser.cards.IndexOf(this.cardSelecteds[i]);
            cardSelecteds[i].MoveSort(this.uiUser.uiConfig.tranDealCards[handIndex]);
            cardSelecteds[i].ResetCard();
        }

        this.cardSelecteds = new CardItem[13];
    }

    public void ButtonCloseClickListener()
    {
        // Asks for confirmation; LeaveRoomListener receives the answer.
        LPopup.OpenPopupOutRoom(this.LeaveRoomListener);
    }

    public void ButtonStartGame()
    {
        this.SFSSendStartGameRequest(this.room);
    }

    public void ButtonHelpClickListener()
    {
        if (this.uiHelp.gameObject.activeSelf)
        {
            this.uiHelp.CloseHelp();
        }
        else
        {
            this.uiHelp.ShowHelp(this.config);
        }
    }

    private void LeaveRoomListener(bool isOk)
    {
        if (isOk)
        {
            UILayerController.Instance.ShowLoading();
            // The server's exit event for the local user completes the leave in
            // OnUserExitRoomResponse, and that is where the loading is hidden.
            SFSSendLeaveRoomRequest(this.room);
        }
    }

    /// <summary>
    /// Tears down the room: listeners come off before Close, and the lobby reloads with this room's
    /// id. Any stored denial text is shown last, so it appears over the lobby.
    /// </summary>
    private void LeaveRoomServerKick(bool isOk)
    {
        if (isOk)
        {
            RemoveListener();
            Close();
            LLobby layer = UILayerController.Instance.GetLayer<LLobby>();
            if (layer != null)
            {
                UILayerController.Instance.CloseAllPopupBottom();
                layer.ReloadLobby(this.room.Id);
            }

            if (!string.IsNullOrEmpty(accessDeniedMesage))
            {
                LPopup.OpenPopup("THÔNG BÁO",accessDeniedMesage,true );
            }
        }
    }

    /// <summary>
    /// Drops the connection and returns to login once the disconnect popup is confirmed.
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

    private void OnCountDownComplete()
    {
        ButtonFinishClickListener();
    }

    #region Handle Response
    protected override void OnExtensionResponse(BaseEvent resData)
    {
        SFSObject dataRes = (SFSObject)resData.Params["params"];
        string cmd = dataRes.GetUtfString("command");

        // Any reply with success false stops here whatever its command, and shows its description
        // when one is present.
        if (dataRes.ContainsKey("success"))
        {
            bool success = dataRes.GetBool("success");
            if (!success)
            {
                string des = dataRes.GetUtfString("description");
                if (!string.IsNullOrEmpty(des))
                {
                    NotifyController.Instance.Init(des, NotifyController.TypeNotify.Error);
                }
                return;
            }
        }

        switch (cmd)
        {
            case "joinGameAccessDenied":
                HandleJoinGameAccessDenied(dataRes);
                break;
            case "getPlayingInfo":
                HandlePlayingInfo(dataRes);
                break;
            case "dicing":
                HandleDicing(dataRes);
                break;
            case "dealCard":
                HandleDealCard(dataRes);
                break;
            case "gameOver":
                // A result whose first entry carries cardsChi1 is the normal per-row comparison;
                // any other result goes to the white-win settlement. A gameOver without a result
                // key does nothing.
                if (dataRes.ContainsKey("result"))
                {
                    ISFSArray result = dataRes.GetSFSArray("result");
                    if (result.Count > 0 && result.GetSFSObject(0).ContainsKey("cardsChi1"))
                    {
                        HandleGameOver(dataRes);
                    }
                    else
                    {
                        HandleGameOverWhiteWin(dataRes);
                    }
                }
                break;
            case "whiteWin":
                HandleWhiteWin(dataRes);
                break;
            case "gameOverSpecial":
                HandleGameOverSpecial(dataRes);
                break;
            case "updateRoomMaster":
                HandleUpdateRoomMaster(dataRes);
                break;
            case "lockRoom":
            case "lockGameRoom":
                // Both command spellings set the same state.
                this.gameData.isLock = true;
                this.btLockRoom.SetupAll(true);
                break;
            case "unLockRoom":
            case "unlockGameRoom":
                this.gameData.isLock = false;
                this.btLockRoom.SetupAll(false);
                break;
            case "jackPot":
                HandleJackPot(dataRes);
                break;
            case "ready":
                HandlePlayerReady(dataRes);
                break;
            case "startGame":
                HandleStartGame();
                break;
            case "sortFinish":
                HandleSortFinish(dataRes);
                break;
            case "roomMasterKick":
                string reason = dataRes.GetUtfString("reason");
                // beKicked is set before leaving, so the later exit event for the local user does
                // not run the leave again.
                beKicked = true;
                LeaveRoomServerKick(true);
                if (string.IsNullOrEmpty(reason))
                {
                    LPopup.OpenPopupBiDuoi();
                }
                else
                {
                    LPopup.OpenPopup("THÔNG BÁO",reason,true );
                }
                break;
            case "notEnoughtMoney":
            case "notEnoughMoney":
                // Handled like a kick, with the not-enough-money popup shown after leaving.
                beKicked = true;
                LeaveRoomServerKick(true);
                LPopup.OpenPopupKhongDuTien();
                break;
        }
    }

    protected override void OnPublicMessageEvent(BaseEvent resData)
    {
        Room room = (Room)resData.Params["room"];
        // Public messages from other rooms are ignored; both name and id have to match.
        if (!room.Name.Equals(this.room.Name) || room.Id != this.room.Id)
        {
            return;
        }

        SFSObject dataRes = (SFSObject)resData.Params["data"];
        switch (dataRes.GetUtfString("command"))
        {
            case "chat":
                HandleChat(dataRes);
                break;
        }
    }

    protected override void OnUserFindResult(BaseEvent resData)
    {
        UILayerController.Instance.HideLoading();

        // A result without the users key opens the invite list empty.
        List<User> users = new List<User>();
        if (resData.Params.Contains("users"))
        {
            users = (List<User>)resData.Params["users"];
        }

        LInviteGame uiControl = (LInviteGame)UILayerController.Instance.ShowLayer(UILayerKey.LInviteGame);
        uiControl.Init(this, users, uiUser.userInfo, this.room, esRoomDetail);
    }

    protected override void OnUserEnterRoomResponse(BaseEvent resData)
    {
        // Before the playing info there is no table to seat anyone at; that info lists them.
        if (!loadPlayerDone)
        {
            return;
        }

        User user = (SFSUser)resData.Params["user"];
        UserPlayingInfo userInfo = new UserPlayingInfo((SFSUser)user);
        // A newcomer joins as a viewer at position 0, not ready and with no cards, until a new
        // round seats them.
        UserPlayer pInfo = new UserPlayer()
        {
            userName = userInfo.userName,
            displayName = userInfo.displayName,
            isCurrentWinner = false,
            ready = false,
            numCard = 0,
            position = 0,
            isViewer = true
        };

        this.gameData.pList.Add(pInfo);

        // Takes the first hidden seat; the newcomer is also added to gameData.pList, so later
        // lookups find them.
        PlayerInGameMauBinh player = this.uiPlayers.FirstOrDefault(a => !a.gameObject.activeSelf);
        player.Init(pInfo, this.gameData, userInfo, room);

        AudioController.Instance.PlayAudio(AudioController.SoundType.JOIN_ROOM);
    }

    protected override void OnUserExitRoomResponse(BaseEvent resData)
    {
        User user = (SFSUser)resData.Params["user"];
        UserPlayingInfo userInfo = new UserPlayingInfo((SFSUser)user);
        // The local user's own exit is the end of a voluntary leave, unless a kick has already
        // handled it.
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
            PlayerInGameMauBinh p = Common.GetPlayerInGame<PlayerInGameMauBinh>(uiPlayers, userInfo.userName);
            if (p != null)
            {
                // A user-info popup open for the leaving user is closed along with it.
                if (uiUserInfo.gameObject.activeSelf && uiUserInfo.userPlayingInfo.Equals(p.userInfo))
                {
                    if (uiUserInfo.lPopup != null)
                    {
                        uiUserInfo.lPopup.Close();
                    }
                    uiUserInfo.gameObject.SetActive(false);
                }
                p.ClearUI();
                gameData.pList.RemoveAll(a => a.userName.Equals(p.player.userName));

                // Between rounds the leaver may have been the only ready player, so the captain's
                // start/ready buttons are worked out again.
                if (!isPlaying)
                {
                    if (uiUser.isCaptain)
                    {
                        SetupButtonCaptianReady();
                    }
                }
            }
        }
    }

    protected override void OnUserVariablesUpdateEvent(BaseEvent resData)
    {
        if (!loadPlayerDone)
        {
            return;
        }

        if (!resData.Params.Contains("user"))
        {
            return;
        }

        User user = (SFSUser)resData.Params["user"];
        UserPlayingInfo userInfo = new UserPlayingInfo((SFSUser)user);
        // Merges the new values into the cached entry, so one object per user collects every
        // change made during the round.
        if (cacheUpdateInfo.ContainsKey(userInfo.userName))
        {
            cacheUpdateInfo[userInfo.userName].UpdateInfo(userInfo);
        }
        else
        {
            cacheUpdateInfo.Add(userInfo.userName, userInfo);
        }

        // Pushes the merged cached entry, not the raw event copy.
        Database.Instance.UpdateUserInfo(cacheUpdateInfo[userInfo.userName]);
    }

    protected override void OnRoomVariablesUpdateEvent(BaseEvent resData)
    {
        if (resData.Params.Contains("changedVars"))
        {
            List<string> changedVars = (List<string>)resData.Params["changedVars"];
            if (changedVars.Contains("gameInfo"))
            {
                if (room.ContainsVariable("gameInfo"))
                {
                    // The jackpot arrives as text inside the room's gameInfo variable and is
                    // parsed with double.Parse.
                    SFSObject result = (SFSObject)room.GetVariable("gameInfo").GetSFSObjectValue();
                    if (result.ContainsKey("jackPot"))
                    {
                        string hu = result.GetUtfString("jackPot");
                        xoHu.UpdateHu(double.Parse(hu));
                    }
                }
            }
        }
    }

    protected override void OnConnectionLostResponse(BaseEvent resData)
    {
        LPopup.OpenPopupDisconnect(this.CloseConnection);
    }


    #endregion


    /// <summary>
    /// Pushes newInfo into the local player's seat unless an equal entry is already cached under
    /// the same name.
    /// </summary>
    public void OnUserUpdateEvent(UserPlayingInfo newInfo)
    {
        if (cacheUpdateInfo.ContainsKey(newInfo.userName))
        {
            if (!newInfo.Equals(cacheUpdateInfo[newInfo.userName]))
            {
                XODebug.LogWarning(newInfo.userName + " Update money");
                uiUser.UpdateUserInfo(newInfo);
            }
        }
        else
        {
            XODebug.LogWarning(newInfo.userName + " Update money");
            uiUser.UpdateUserInfo(newInfo);
        }
    }

    /// <summary>
    /// The order matters: the connection is bound before the listeners are added, and ClearUI
    /// resets state before the playing-info request, whose answer seats everyone. Ready and start
    /// stay hidden until that answer arrives.
    /// </summary>
    public void Init(SmartFox server, Room curRoom, GameClientData game, ESRoomDetail esRoomDetail)
    {
        SFSInit(server);
        AddListener();
        ClearUI();

        this.room = curRoom;
        this.gameClientData = game;
        this.esRoomDetail = esRoomDetail;

        this.gCapReadyText.SetActive(false);

        Common.SetButtonSoundStatus(this.btSound);

        SFSSendGetPlayingInfoRequest(string.Empty);
        // The countdown length comes from the client config's card timeout; ResetData sets it
        // again each round.
        this.xoCountDown.Init(Database.Instance.gClientNew.cardTimeOut);
        this.chatDatas = new List<ChatData>();
        this.txtSoPhong.text = "Số phòng: " + this.room.Id;
        this.txtGoldCuoc.text = "Mức cược: " + Common.ConvertStringMoney(esRoomDetail.roomBet);
        this.txtId.gameObject.SetActive(false);
        this.gButtonReady.SetActive(false);
        this.gButtonStart.SetActive(false);
        StartCoroutine(SendHeartBeat());

        this.xoButtons.ForEach(a => { a.CheckTab(); });
    }

    /// <summary>
    /// The captain gets the start button as soon as any visible other seat is ready; otherwise the
    /// waiting layout from Ready is shown.
    /// </summary>
    private void SetupButtonCaptianReady()
    {
        int count = uiPlayers.Count(a => (a.gameObject.activeSelf && a.isReady));
        if (count > 0)
        {
            gButtonReady.SetActive(false);
            gButtonStart.SetActive(true);
            gMyReady.SetActive(false);
            gCapReadyText.SetActive(false);
        }
        else
        {
            Ready();
        }
    }

    /// <summary>
    /// In the waiting layout the captain sees the waiting text in place of a ready button, and
    /// everyone else sees the ready button.
    /// </summary>
    private void Ready()
    {
        gCapReadyText.SetActive(uiUser.isCaptain);
        gButtonStart.SetActive(false);
        gButtonReady.SetActive(!uiUser.isCaptain);
        this.gMyReady.SetActive(false);
        this.uiUser.SetStatus(string.Empty);
        this.gDicing.SetActive(false);
    }

    private void ClearUI()
    {
        // These flags are reset so a reused layer waits for fresh playing info and forgets any
        // earlier kick.
        this.beKicked = false;
        this.loadPlayerDone = false;
        this.accessDeniedMesage = string.Empty;

        this.uiUserInfo.gameObject.SetActive(false);
        if (this.uiHelp.gameObject.activeSelf)
        {
            this.uiHelp.CloseHelp();
            this.uiHelp.gameObject.SetActive(false);
        }

        this.cacheUpdateInfo.Clear();

        this.uiUser.ClearUI();
        this.uiPlayers.ForEach(a => { a.ClearUI(); });
        this.xoCountDown.StopCountDown();
        this.xoHu.ClearHu();

        this.cardSelecteds = new CardItem[13];
        this.gGroupCardSort.SetActive(false);
        this.gMyReady.SetActive(false);
        // The finish button is visible but disabled until dealing ends in WaitDealDone.
        this.gButtonFinish.SetActive(true);
        this.gButtonXepLai.SetActive(false);
        this.btFinish.XOInteractable = false;
        this.btSortCard.XOInteractable = false;
    }

    /// <summary>
    /// Stopping the countdown here keeps OnCountDownComplete from triggering a finish while results
    /// are being shown.
    /// </summary>
    private void ReadyToShowPopupGameOver()
    {
        this.xoCountDown.StopCountDown();
        this.gButtonFinish.SetActive(true);
        this.gButtonXepLai.SetActive(false);
        this.btFinish.XOInteractable = false;
        this.btSortCard.XOInteractable = false;
    }

    /// <summary>
    /// Prepares for the next round: it clears the slots and the sent arrangement, resets only the
    /// seats that took part, restarts the timer and drops the stored results.
    /// </summary>
    private void ResetData()
    {
        this.cardSelecteds = new CardItem[13];
        this.cacheCardFinishs.Clear();
        this.uiUser.ResetPlayer();
        foreach (PlayerInGameMauBinh item in this.uiPlayers)
        {
            if (item.gameObject.activeSelf && item.isPlaying)
            {
                item.ResetPlayer();
            }
        }

        this.xoCountDown.Init(Database.Instance.gClientNew.cardTimeOut);

        this.gGroupCardSort.SetActive(false);

        esGameOver = null;
        esGameOverSpecial = null;
        esWhiteWin = null;

        if (uiUser.isCaptain)
        {
            SetupButtonCaptianReady();
        }
        else
        {
            Ready();
        }
    }

    /// <summary>
    /// Builds the popup rows from whichever result was stored. A seat that is no longer shown gives
    /// a null avatar, and special results are matched on their name field.
    /// </summary>
    private void ShowGameOverPopup()
    {
        isPlaying = false;
        List<MGameOverData> all = new List<MGameOverData>();
        if (esGameOver != null)
        {
            foreach (ESPlayerBinhResult result in esGameOver.players)
            {
                PlayerInGameMauBinh player = (result.userName.Equals(uiUser.player.userName)) ? uiUser : Common.GetPlayerInGame<PlayerInGameMauBinh>(this.uiPlayers, result.userName);
                all.Add(new MGameOverData(result, player != null ? player.imgAvatar.sprite : null, this.config));
            }
        }
        else if (esWhiteWin != null)
        {
            foreach (ESWhiteWinBinhResult result in esWhiteWin.result)
            {
                PlayerInGameMauBinh player = (result.userName.Equals(uiUser.player.userName)) ? uiUser : Common.GetPlayerInGame<PlayerInGameMauBinh>(this.uiPlayers, result.userName);
                all.Add(new MGameOverData(result, (player != null) ? player.imgAvatar.sprite : null, this.config));
            }
        }
        else if (esGameOverSpecial != null)
        {
            foreach (ESSpecialBinhResult result in esGameOverSpecial.result)
            {
                PlayerInGameMauBinh player = (result.name.Equals(uiUser.player.userName)) ? uiUser : Common.GetPlayerInGame<PlayerInGameMauBinh>(this.uiPlayers, result.name);
                all.Add(new MGameOverData(result, player != null ? player.imgAvatar.sprite : null));
            }
        }

        // User info cached during the round is applied now, so money shown in the seats changes
        // only when the results appear.
        if (cacheUpdateInfo.ContainsKey(uiUser.userInfo.userName))
        {
            uiUser.UpdateUserInfo(cacheUpdateInfo[uiUser.userInfo.userName]);
        }

        foreach (PlayerInGameMauBinh item in this.uiPlayers)
        {
            if (item.userInfo != null && cacheUpdateInfo.ContainsKey(item.userInfo.userName))
            {
                item.UpdateUserInfo(cacheUpdateInfo[item.userInfo.userName]);
            }
        }

        // The cache is cleared before ResetData, so the next round collects fresh updates.
        this.cacheUpdateInfo.Clear();
        ResetData();

        LGameOver uiControl = (LGameOver)UILayerController.Instance.ShowLayer(UILayerKey.LGameOver);
        uiControl.Init(all);
    }

    private void HandleJoinGameAccessDenied(SFSObject sfo)
    {
        this.accessDeniedMesage = sfo.GetUtfString("reason");
        this.beKicked = true;
        // Before the open animation ends, the leave is deferred to OnLayerOpenDone.
        if (this.isLayerAnimOpenDone)
        {
            LeaveRoomServerKick(true);
        }
    }
    private void HandlePlayerReady(SFSObject sfo)
    {
        if (!loadPlayerDone)
        {
            return;
        }

        if (sfo.ContainsKey("userName"))
        {
            string userName = sfo.GetUtfString("userName");
            // For the local player, the ready button is swapped for the ready marker.
            if (userName.Equals(uiUser.player.userName))
            {
                uiUser.isReady = true;
                uiUser.SetStatus("Sẵn sàng");
                gMyReady.gameObject.SetActive(true);
                gButtonReady.SetActive(false);
            }
            else
            {
                PlayerInGameMauBinh p = Common.GetPlayerInGame<PlayerInGameMauBinh>(uiPlayers, userName);
                if (p != null)
                {
                    p.isReady = true;
                    p.SetStatus("Sẵn sàng");
                    // The waiting text is only shown to a captain, so its presence means the
                    // captain can now start.
                    if (this.gCapReadyText.activeSelf)
                    {
                        this.gCapReadyText.SetActive(false);
                        this.gButtonStart.SetActive(true);
                    }
                }
            }
        }
    }

    private void HandlePlayingInfo(SFSObject sfo)
    {
        gameData = new ESUserPlayer();
        gameData.SetUserPlayer(sfo);
        // Only the state text "playing" counts as a game in progress; "waiting" below picks the
        // ready layout.
        this.isPlaying = gameData.gameState.Equals("playing");

        xoHu.UpdateHu(double.Parse(gameData.jackPot));

        // Set before the membership check, so the flag is true even when the kick path below is
        // taken.
        loadPlayerDone = true;
        string myId = Database.Instance.UserInfo().uid;
        int playerIndex = 0;

        List<UserPlayingInfo> users = Common.GetUserInCurrentRoom(room);

        // The local user has to appear both in the server's player list and among the room's
        // users; otherwise the leave is treated as a kick.
        if (gameData.pList.FirstOrDefault(a => a.userName.Equals(myId)) == null || users.FirstOrDefault(a => a.userName.Equals(myId)) == null)
        {
            this.accessDeniedMesage = "Bạn bị đuổi khỏi phòng";
            beKicked = true;
            if (isLayerAnimOpenDone)
            {
                LeaveRoomServerKick(true);
            }
            return;
        }

        // Other users are placed in uiPlayers in room-user order; playerIndex only advances for
        // them.
        foreach (UserPlayingInfo user in users)
        {
            if (user.userName.Equals(myId))
            {
                uiUser.Init(gameData.pList.FirstOrDefault(a => a.userName.Equals(myId)), gameData, user, this.room);
            }
            else
            {
                this.uiPlayers[playerIndex].Init(gameData.pList.FirstOrDefault(a => a.userName.Equals(user.userName)), gameData, user, this.room);
                playerIndex++;
            }
        }

        if (gameData.gameState.Equals("waiting"))
        {
            Ready();
        }
        else
        {
            gButtonReady.SetActive(false);
            gButtonStart.SetActive(false);
        }

        btLockRoom.SetupAll(gameData.isLock);
        btInvite.SetupAll(uiUser.isCaptain);
        gDicing.SetActive(false);
        // Publishes the local user's info so other parts of the game see the same balance.
        Database.Instance.UpdateUserInfo(uiUser.userInfo);
    }

    private void HandleJackPot(SFSObject sfo)
    {
        string displayName = sfo.GetUtfString("displayName");
        string userName = sfo.GetUtfString("userName");
        string moneyAdd = sfo.GetUtfString("moneyAdd");
        double money = double.Parse(moneyAdd);
        // Another user's win shows a banner with the name and amount; the local user's win opens
        // the jackpot layer.
        if (!uiUser.userInfo.userName.Equals(userName))
        {
            string chuTrung = "Chúc mừng người chơi: " + Common.FillColorString(displayName, Common.HEX_VIOLET) + " đã trúng hũ " + Common.FillColorString(Common.ConvertStringMoney(money) + " GO", Common.HEX_BLUE);
            NotifyController.Instance.Init(chuTrung, NotifyController.TypeNotify.Normal);
        }
        else
        {
            LJackPot uiControl = (LJackPot)UILayerController.Instance.ShowLayer(UILayerKey.LJackPot);
            uiControl.Init(money);
        }
    }

    private void HandleStartGame()
    {
    }

    /// <summary>
    /// Plays the dice animation; two seconds later the multiple is shown, if one was sent.
    /// </summary>
    private void HandleDicing(SFSObject sfo)
    {
        AudioController.Instance.PlayAudio(AudioController.SoundType.DICING);
        dicing.Init(sfo);
        StartCoroutine(DicingCroutine(sfo));
        gButtonStart.SetActive(false);
        gButtonReady.SetActive(false);
        gMyReady.gameObject.SetActive(false);
    }

    private IEnumerator DicingCroutine(SFSObject sfo)
    {
        yield return new WaitForSeconds(2f);

        if(sfo.ContainsKey("multiple"))
        {
            txtDicing.text = sfo.GetInt("multiple").ToString();
            gDicing.SetActive(true);
        }
    }

    private void HandleDealCard(SFSObject sfo)
    {
        if (!loadPlayerDone)
        {
            return;
        }

        gButtonStart.SetActive(false);
        gButtonReady.SetActive(false);
        isPlaying = true;
        gMyReady.gameObject.SetActive(false);

        if (sfo.ContainsKey("vanId"))
        {
            this.txtId.text = sfo.GetUtfString("vanId");
            this.txtId.gameObject.SetActive(true);
        }

        // The captain always takes part in a round, so its seat is marked ready and playing
        // whichever side the local player is on.
        if (uiUser.isCaptain)
        {
            this.uiUser.isReady = true;
            this.uiUser.isPlaying = true;
        }
        else
        {
            int indexCap = this.uiPlayers.FindIndex(a => a.isCaptain);
            this.uiPlayers[indexCap].isReady = true;
            this.uiPlayers[indexCap].isPlaying = true;
        }


        // Only the local player's ids come in playerCards. The other ready seats get the same list
        // with the extra false argument.
        List<int> cardId = new List<int>();
        if (sfo.ContainsKey("playerCards"))
        {
            cardId = sfo.GetIntArray("playerCards").ToList();
        }

        AudioController.Instance.PlayAudio(AudioController.SoundType.DEAL_CARD);
        if (this.uiUser.isReady)
        {
            this.uiUser.isPlaying = true;
            StartCoroutine(Common.ShuffleCard(cardId, this.uiUser.uiConfig.tranDealCards, this.uiUser.cards, this.transCardAppear));
        }

        for (int i = 0; i < this.uiPlayers.Count; i++)
        {
            if (uiPlayers[i].gameObject.activeSelf && this.uiPlayers[i].isReady)
            {
                this.uiPlayers[i].isPlaying = true;
                StartCoroutine(Common.ShuffleCard(cardId, this.uiPlayers[i].uiConfig.tranDealCards, this.uiPlayers[i].cards, this.transCardAppear, false));
            }
        }
        StartCoroutine(WaitDealDone());
    }

    /// <summary>
    /// Blocks card clicks for 1.8 s while the deal animates, then starts the countdown. Sort
    /// controls are enabled only if the local player was dealt in.
    /// </summary>
    private IEnumerator WaitDealDone()
    {
        isDealCard = true;
        this.uiPlayers.ForEach(a => { a.SetStatus(string.Empty); });
        this.uiUser.SetStatus(string.Empty);
        yield return new WaitForSeconds(1.8f);
        this.xoCountDown.StartCountDown();
        if (this.uiUser.isReady)
        {
            this.gButtonFinish.SetActive(true);
            this.gButtonXepLai.SetActive(false);
            this.btSortCard.XOInteractable = true;
            this.btFinish.XOInteractable = true;
            this.gGroupCardSort.SetActive(true);
        }

        // Ready flags are cleared on every seat, so each round needs a new ready.
        this.uiUser.isReady = false;
        this.uiPlayers.ForEach(a => { a.isReady = false; });
        isDealCard = false;
    }

    private void HandleSortFinish(SFSObject sfo)
    {
        if (!loadPlayerDone)
        {
            return;
        }
        if (sfo.ContainsKey("userName"))
        {
            string userName = sfo.GetUtfString("userName");
            if (sfo.ContainsKey("isSort"))
            {
                bool isSort = sfo.GetBool("isSort");
                if (userName.Equals(uiUser.player.userName))
                {
                    // Once time is up, the arrangement counts as final whatever isSort says, and
                    // the controls stay locked.
                    if (this.xoCountDown.isCountDone)
                    {
                        this.gButtonFinish.SetActive(true);
                        this.gButtonXepLai.SetActive(false);
                        this.btFinish.XOInteractable = false;
                        this.btSortCard.XOInteractable = false;
                        this.uiUser.SetStatus("Xếp xong");
                    }
                    else
                    {
                        // isSort true shows the re-sort button and locks finish and sort; false
                        // restores them.
                        this.gButtonFinish.SetActive(!isSort);
                        this.gButtonXepLai.SetActive(isSort);
                        this.btFinish.XOInteractable = !isSort;
                        this.btSortCard.XOInteractable = !isSort;
                        this.uiUser.SetStatus(isSort ? "Xếp xong" : string.Empty);
                    }
                }
                else
                {
                    PlayerInGameMauBinh p = Common.GetPlayerInGame<PlayerInGameMauBinh>(uiPlayers, userName);
                    if (p != null)
                    {
                        p.SetStatus(isSort ? "Xếp xong" : string.Empty);
                        XODebug.LogWarning("Xếp xong");
                    }
                }
            }
        }
    }

    private void HandleChat(SFSObject sfo)
    {
        if (!loadPlayerDone)
        {
            return;
        }

        ChatData chat = new ChatData(sfo);
        // Every chat is kept even while the chat window is closed, so opening it shows the
        // history.
        this.chatDatas.Add(chat);
        if (chat.userName.Equals(uiUser.userInfo.userName))
        {
            uiUser.ShowChat(chat.chat);
        }
        else
        {
            PlayerInGameMauBinh p = Common.GetPlayerInGame<PlayerInGameMauBinh>(uiPlayers, chat.userName);
            if (p != null)
            {
                p.ShowChat(chat.chat);
            }
        }

        if (this.uiGameChatController.gameObject.activeSelf)
        {
            this.uiGameChatController.AddChat(chat);
        }
    }

    private void HandleUpdateRoomMaster(SFSObject sfo)
    {
        if (!loadPlayerDone)
        {
            return;
        }

        if (sfo.ContainsKey("roomMaster"))
        {
            string roomMaster = sfo.GetUtfString("roomMaster");
            this.gameData.roomMaster = roomMaster;
            // The new master loses any ready state. If the local player was still waiting, the
            // captain buttons are worked out again.
            if (roomMaster.Equals(uiUser.player.userName))
            {
                uiUser.SetCaptain(true);
                if (uiUser.isReady)
                {
                    uiUser.isReady = false;
                    uiUser.SetStatus(string.Empty);
                }
                this.btInvite.SetupAll(true);
                if (this.gButtonReady.activeSelf || gMyReady.activeSelf)
                {
                    SetupButtonCaptianReady();
                }
            }
            else
            {
                PlayerInGameMauBinh p = Common.GetPlayerInGame<PlayerInGameMauBinh>(uiPlayers, roomMaster);
                if (p != null)
                {
                    p.SetCaptain(true);
                    if (p.isReady)
                    {
                        p.isReady = false;
                        p.SetStatus(string.Empty);
                    }
                }
            }
        }
    }

    private void HandleGameOver(SFSObject sfo)
    {
        if (!loadPlayerDone)
        {
            return;
        }

        this.esGameOver = new ESBinhGameOver(sfo);

        foreach (ESPlayerBinhResult result in esGameOver.players)
        {
            // The local player has no seat in uiPlayers, so the lookup comes back null and the
            // name check picks uiUser.
            PlayerInGameMauBinh p = Common.GetPlayerInGame<PlayerInGameMauBinh>(uiPlayers, result.userName);
            if (p == null)
            {
                if (result.userName.Equals(uiUser.player.userName))
                {
                    p = this.uiUser;
                    for (int i = 0; i < p.cards.Count; i++)
                    {
                        // The hand is replaced by the slot order, so the row display follows the
                        // submitted arrangement; the cards are greyed.
                        p.cards[i] = cardSelecteds[i];
                        p.cards[i].SetColor(Common.HEX_GRAY_CARD);
                    }
                }
            }

            if (p != null)
            {
                p.InitMauBinhResult(result);
            }
        }

        StartCoroutine(GameOverCoroutine());
    }

    /// <summary>
    /// Shows the three rows one after another, three seconds each, then a bonus step only when
    /// there is one, then money. That makes 3×3 + 2 = 11 s before the popup, or 14 s with a bonus.
    /// </summary>
    private IEnumerator GameOverCoroutine()
    {
        ReadyToShowPopupGameOver();
        int chi = 0;
        while (chi < 3)
        {
            chi++;
            uiUser.ShowMauBinhChiResult(chi, false);
            uiPlayers.ForEach(a => { a.ShowMauBinhChiResult(chi, true); });
            yield return new WaitForSeconds(3f);
        }

        if (esGameOver.IsHaveBonusChi())
        {
            uiUser.ShowMauBinhBonusChi();
            uiPlayers.ForEach(a => { a.ShowMauBinhBonusChi(); });
            yield return new WaitForSeconds(3f);
        }
        uiUser.ShowMauBinhDegreeCoin();
        uiPlayers.ForEach(a => { a.ShowMauBinhDegreeCoin(); });
        yield return new WaitForSeconds(2f);
        gDicing.SetActive(false);
        ShowGameOverPopup();
    }

    private void HandleWhiteWin(SFSObject sfo)
    {
        if (!loadPlayerDone)
        {
            return;
        }

        // Ranks 21 and 22 open the layer through Init, and all others through InitMauBinh; the
        // shown name comes from the config entry for that rank.
        int groupRank = sfo.GetInt("groupRank");
        int[] cardId = sfo.GetIntArray("cards");
        if (groupRank == 21 || groupRank == 22)
        {
            LWhiteWin uiControl = (LWhiteWin)UILayerController.Instance.ShowLayer(UILayerKey.LWhiteWin);
            uiControl.Init(cardId, this.config.GetConfigById(groupRank).name);
        }
        else
        {
            LWhiteWin uiControl = (LWhiteWin)UILayerController.Instance.ShowLayer(UILayerKey.LWhiteWin);
            uiControl.InitMauBinh(cardId, this.config.GetConfigById(groupRank).name);
        }
    }

    private void HandleGameOverWhiteWin(SFSObject sfo)
    {
        if (!loadPlayerDone)
        {
            return;
        }

        this.esWhiteWin = new ESBinhGameOverWhiteWin(sfo);

        // An open white-win layer is hidden before the settlement animation starts.
        if (UILayerController.Instance.IsLayerExisted(UILayerKey.LWhiteWin))
        {
            UILayerController.Instance.HideLayer(UILayerKey.LWhiteWin);
        }
        StartCoroutine(GameOverWhiteWinCoroutine());
    }

    private IEnumerator GameOverWhiteWinCoroutine()
    {
        ReadyToShowPopupGameOver();
        // Each seat's money change is matched by userName, and only visible seats are updated;
        // after one second the popup follows.
        ESWhiteWinBinhResult result = esWhiteWin.result.FirstOrDefault(a => a.userName.Equals(uiUser.player.userName));
        if (result != null)
        {
            uiUser.DegreeMoney(result.money);
        }
        foreach (PlayerInGameMauBinh item in uiPlayers)
        {
            if (item.gameObject.activeSelf)
            {
                result = esWhiteWin.result.FirstOrDefault(a => a.userName.Equals(item.player.userName));
                if (result != null)
                {
                    item.DegreeMoney(result.money);
                }
            }
        }
        yield return new WaitForSeconds(1f);
        ShowGameOverPopup();
    }

    private void HandleGameOverSpecial(SFSObject sfo)
    {
        if (!loadPlayerDone)
        {
            return;
        }

        this.esGameOverSpecial = new ESBinhGameOverSpecial(sfo);

        StartCoroutine(GameOverSpecialCoroutine());
    }

    private IEnumerator GameOverSpecialCoroutine()
    {
        ReadyToShowPopupGameOver();
        // Same as the white-win settlement, but results are matched on their name field and the
        // wait is two seconds.
        ESSpecialBinhResult result = esGameOverSpecial.result.FirstOrDefault(a => a.name.Equals(uiUser.player.userName));
        if (result != null)
        {
            uiUser.DegreeMoney(result.money);
        }

        foreach (PlayerInGameMauBinh item in this.uiPlayers)
        {
            if (item.gameObject.activeSelf)
            {
                result = esGameOverSpecial.result.FirstOrDefault(a => a.name.Equals(item.player.userName));
                if (result != null)
                {
                    item.DegreeMoney(result.money);
                }
            }
        }
        yield return new WaitForSeconds(2f);
        ShowGameOverPopup();
    }

    /// <summary>
    /// Called after the card has toggled its chosen state. On a full board a click cannot unchoose
    /// a card: it is forced back, so changes have to be made by dragging.
    /// </summary>
    public void CardSelected(CardItem card)
    {
        if (isDealCard)
        {
            return;
        }
       
        if (this.cardSelecteds.All(a => a != null))
        {
            card.isChose = true;
        }
        else
        {
            // A card that has just become chosen goes into the first empty slot. The full check
            // above guarantees FindIndex finds one, so index is never -1 here.
            if (card.isChose)
            {
                int index = Array.FindIndex(this.cardSelecteds, a => a == null);
                this.cardSelecteds[index] = card;
                card.MoveSortWithTop(transCardSorts[index], this.transCardMove);
                // Dragging is enabled on every slotted card only once all thirteen slots are
                // filled.
                if (this.cardSelecteds.All(a => a != null))
                {
                    foreach (var item in this.cardSelecteds)
                    {
                        item.EnableEventAction();
                    }
                }
            }
            else
            {
                // Unchoosing frees the card's slot and returns the card to the deal position that
                // matches its index in the hand.
                int index = Array.IndexOf(this.cardSelecteds, card);
                this.cardSelecteds[index] = null;
                index = this.uiUser.cards.IndexOf(card);
                card.MoveSort(this.uiUser.uiConfig.tranDealCards[index]);
            }
        }
    }

    /// <summary>
    /// Starts a drag only if the card is not animating. It records the card's parent for the return
    /// trip and moves the card under transCardMove so it draws on top. The return value tells the
    /// caller whether the drag began.
    /// </summary>
    public bool OnCardSelectToMove(CardItem card)
    {
        if (!card.IsAnim())
        {
            this.cardDrag = card;
            this.cardDrag.CancelAnim();
            this.cardDrag.oldParent = cardDrag.rect.parent;
            this.cardDrag.rect.SetParent(this.transCardMove);
            return true;
        }
        return false;
    }

    /// <summary>
    /// With no target, the card animates back to where it came from. With a target, the two swap in
    /// both the slots and on screen: dragging slot 2 onto slot 7 swaps cardSelecteds[2] with
    /// cardSelecteds[7].
    /// </summary>
    public void OnCardDeSelectToEndMove(CardItem card)
    {
        if (this.cardDrag == null)
        {
            return;
        }

        if (this.cardDragTo == null)
        {
            this.cardDrag.MoveSortWithTop(this.cardDrag.oldParent, this.transCardMove);
        }
        else
        {
            this.cardDragTo.SetColor(Common.HEX_WHITE);
            int idCardDrag = Array.IndexOf(this.cardSelecteds, this.cardDrag);
            int idCardDragTo = Array.IndexOf(this.cardSelecteds, this.cardDragTo);
            this.cardSelecteds[idCardDrag] = this.cardDragTo;
            this.cardSelecteds[idCardDragTo] = this.cardDrag;

            // The dragged card snaps straight into the target's parent, while the target animates
            // over to the dragged card's old parent.
            this.cardDrag.rect.SetParent(this.cardDragTo.rect.parent);
            this.cardDrag.rect.localPosition = Vector3.zero;

            this.cardDragTo.MoveSortWithTop(this.cardDrag.oldParent, this.transCardMove);
        }

        this.cardDrag = null;
        this.cardDragTo = null;
    }

    /// <summary>
    /// Hovering a dragged card over another card makes that card the swap target and greys it.
    /// </summary>
    public void OnCardMoveEnter(CardItem card)
    {
        if (this.cardDrag == null)
        {
            return;
        }

        if (this.cardDrag != card)
        {
            this.cardDragTo = card;
            this.cardDragTo.SetColor(Common.HEX_GRAY_LIGHT);
        }
        else
        {
            // Dragging back over the card itself clears the target and its highlight.
            if (this.cardDragTo != null)
            {
                this.cardDragTo.SetColor(Common.HEX_WHITE);
            }
            this.cardDragTo = null;
        }
    }

    /// <summary>
    /// Only leaving the current target clears it; leaving any other card changes nothing.
    /// </summary>
    public void OnCardMoveExit(CardItem card)
    {
        if (this.cardDrag == null)
        {
            return;
        }

        if (this.cardDragTo != null && this.cardDragTo == card)
        {
            this.cardDragTo.SetColor(Common.HEX_WHITE);
            this.cardDragTo = null;
        }
    }
}
