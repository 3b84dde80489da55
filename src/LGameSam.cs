/*
 * Runs one card-game table over a SmartFox connection, from joining a room through dealing, turns,
 * discards and results. Init connects the layer, clears the table and asks for the playing info;
 * the server's reply seats every player and sets loadPlayerDone, which most other handlers wait
 * for. OnExtensionResponse sends each server command to a Handle method, and these share turn
 * state: cardsHit holds the local player's selected cards, idCardsInTabble and typeCards hold the
 * last discard, and isNewTurn and isMyTurn record the turn. CheckButton combines that state to
 * choose between the discard and pass buttons. The gameOver and whiteWin commands run coroutines
 * that reveal hands, clear the table, show the result layer and then restore the ready or start
 * controls through ResetData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.UI;

public class LGameSam : UILayerSmartfox
{
    [Header("--------------------------------------------------")]

    [Space(40f)]
    public PlayerInGameBai uiUser;
    /// <summary>
    /// Seats for the other players. Each has a position, and UpdatePosClient and
    /// OnUserEnterRoomResponse match it against UserPlayer.position to decide which player sits
    /// there; uiUser is the local player's seat and is not in this list.
    /// </summary>
    public List<PlayerInGameBai> uiPlayers;

    [Space(10f)]
    public XOCountDown xoCountDown;
    /// <summary>
    /// Init calls CheckTab on each of these buttons once per room.
    /// </summary>
    public List<XOControlButton> xoButtons;
    public GameObject gCountDown;

    [Space(10f)]
    public UIGameChatController uiGameChatController;

    [Space(10f)]
    public BgUserClick uiUserInfo;

    [Space(10f)]
    public XOButton btSortCard;
    public XOButton btFinish;
    public XOButton btNextTurn;
    public XOButton btLock;
    public XOButton btInvite;
    public XOButton btSound;

    [Space(10f)]
    public Text txtSoPhong;
    public Text txtGoldCuoc;
    public Text txtId;
    public Text txtVersion;


    [Space(10f)]
    public GameObject gButtonReady;
    public GameObject gButtonStart;
    public GameObject gButtonBaoSam;
    public GameObject gButtonHuySam;
    public GameObject gCapReadyText;
    public GameObject gMyReady;
    public GameObject gFirst;

    [Space(10f)]
    public Transform transCardAppear;

    /// <summary>
    /// Toggled by ButtonSortClickListener between Value and Type; it starts at the enum's default
    /// value, so the first sort press picks whichever of the two is not the default.
    /// </summary>
    private SortCard.TypeSord typeSord;

    private bool isRoomLock;

    /// <summary>
    /// Rebuilt from each getPlayingInfo reply. pList is then changed in place when users enter or
    /// leave, and isLock and roomMaster are overwritten by the lock and room-master commands.
    /// </summary>
    private ESUserPlayer gameData;
    private Room room;
    private GameClientData gameClientData;
    private ESRoomDetail esRoomDetail;
    private List<ChatData> chatDatas;

    /// <summary>
    /// Cards the local player has selected, in selection order. OnActionAddCardSamListener adds and
    /// removes entries, ButtonFinishClickListener sends them, and sorting, an own discard or a
    /// clear empties the list.
    /// </summary>
    private List<CardItem> cardsHit;
    /// <summary>
    /// Ids of the most recent discard on the table. An empty list means the next play is a lead
    /// with nothing to beat; it is emptied at end of round and when the table is cleared.
    /// </summary>
    private List<int> idCardsInTabble;

    /// <summary>
    /// Card objects shown in the middle of the table. They are hidden and the list is cleared
    /// before a new discard is drawn, at end of round and at game over.
    /// </summary>
    private List<CardItem> cards;

    private bool isMyTurn;
    private bool isNextTurn;

    /// <summary>
    /// True after a deal and after endRound, false once anyone discards. OnCountDownComplete reads
    /// it to choose between auto-discard and pass, and CheckSamLogic receives it.
    /// </summary>
    private bool isNewTurn;
    /// <summary>
    /// Seat whose turn timer is running, so the timer can be stopped when the turn moves on or the
    /// game ends.
    /// </summary>
    private PlayerInGameBai lastTurn;
    private TypeCards typeCards;

    /// <summary>
    /// Chooses whether ShowGameOverPopup reads esGameOver or esWhiteWin; it is set back to NORMAL
    /// after each popup.
    /// </summary>
    private ESGameOverStatus gameOverStatus;
    private ESGameOver esGameOver;
    private ESWhiteWin esWhiteWin;

    /// <summary>
    /// Set whenever the server removes the local player. OnLayerOpenDone uses it to finish a
    /// removal that arrived before the open animation ended, and OnUserExitRoomResponse uses it to
    /// skip a second leave.
    /// </summary>
    private bool beKicked;

    private bool isPlaying = false;

    private bool isFirst = false;

    /// <summary>
    /// False until HandlePlayingInfo has seated everyone. Handlers that look up seats return early
    /// while it is false.
    /// </summary>
    private bool loadPlayerDone;

    /// <summary>
    /// Reason shown in a popup after LeaveRoomServerKick closes the layer; empty means no popup.
    /// </summary>
    private string accessDeniedMesage;

    /// <summary>
    /// Creates the lists once for the layer's lifetime. Init and ClearUI later replace some of them
    /// for each room.
    /// </summary>
    public override void StartLayer()
    {
        base.StartLayer();
        cardsHit = new List<CardItem>();
        cards = new List<CardItem>();
        idCardsInTabble = new List<int>();
        chatDatas = new List<ChatData>();

        txtVersion.text = Common.GetVersionGame();
    }


    /// <summary>
    /// Subscribes to user updates while the layer is shown; HideLayer removes the same handler, so
    /// the two calls must stay paired.
    /// </summary>
    public override void ShowLayer()
    {
        base.ShowLayer();


        Database.Instance.OnUserUpdateEvent += OnUserUpdateEvent;
    }

    /// <summary>
    /// HandleJoinGameAccessDenied and UpdatePosClient put off leaving until the open animation is
    /// finished; this is where a removal that was put off is carried out.
    /// </summary>
    public override void OnLayerOpenDone()
    {
        base.OnLayerOpenDone();
        if (beKicked)
        {
            LeaveRoomServerKick(true);
        }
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

    /// <summary>
    /// Unsubscribes, closes the chat window and hides the local hand before ClearUI resets the
    /// rest, so a reused layer starts with no leftover cards.
    /// </summary>
    public override void HideLayer()
    {
        base.HideLayer();


        Database.Instance.OnUserUpdateEvent -= OnUserUpdateEvent;

        uiGameChatController.ButtonCloseClickListener();

        if (uiUser != null && uiUser.cards != null)
        {
            uiUser.cards.ForEach(a =>
            {
                a.HideCard();
            });
            uiUser.cards.Clear();
        }

        ClearUI();
    }

    /// <summary>
    /// Only the captain can toggle the lock. It sends the opposite of the current gameData.isLock,
    /// and the button changes only when the lockRoom or unLockRoom reply arrives.
    /// </summary>
    public void ButtonLockClickListener()
    {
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
        uiGameChatController.Init(this, chatDatas, room);
    }

    /// <summary>
    /// Non-captains cannot invite. The loading indicator stays up until OnUserFindResult hides it.
    /// The search runs in the room named Lobby and filters by this room's minimum money.
    /// </summary>
    public void ButtonInviteClickListener()
    {
        if (!uiUser.isCaptain)
        {
            return;
        }

        UILayerController.Instance.ShowLoading();
        SFSSendFindUsersRequest(_sfs.RoomManager.GetRoomByName("Lobby"), esRoomDetail.GetMinMoney());
    }

    /// <summary>
    /// Saves the negated sound flag, which toggles it, then redraws the button from the saved
    /// value.
    /// </summary>
    public void ButtonSoundClickListener()
    {
        Database.Instance.SaveMusic(!Database.Instance.dLocal.dLocalModel.isOffSound);

        Common.SetButtonSoundStatus(btSound);
    }

    public void ButtonReadyClickListener()
    {
        SFSSendIAmReadyRequest(true);
    }





    /// <summary>
    /// Does nothing if the seat cannot sort. Each press flips the mode, and then the hand is always
    /// put in ascending id order.
    /// </summary>
    public void ButtonSortClickListener()
    {
        if (!uiUser.CanSortCard())
        {
            return;
        }

        typeSord = typeSord == SortCard.TypeSord.Value ? SortCard.TypeSord.Type : SortCard.TypeSord.Value;
        uiUser.cards = uiUser.cards.OrderBy(a => a.id).ToList();
        // In Type mode every card with id 44 or above moves to the front and keeps its order.
        // Example: ids 3, 10, 45, 50 become 45, 50, 3, 10; if no id reaches 44 the order stays
        // ascending.
        if (typeSord == SortCard.TypeSord.Type)
        {
            CardItem bua = uiUser.cards.FirstOrDefault(a => a.id >= 44);
            if (bua != null)
            {
                int idxBua = uiUser.cards.IndexOf(bua);
                var subList = uiUser.cards.GetRange(idxBua, uiUser.cards.Count - idxBua);
                uiUser.cards.RemoveRange(idxBua, uiUser.cards.Count - idxBua);
                uiUser.cards.InsertRange(0, subList);
            }
        }



        // Sorting drops every selection, so the selection list is emptied to match. Each card is
        // then deselected and moved to the deal slot with its new index.
        cardsHit.Clear();
        for (int i = 0; i < uiUser.cards.Count; i++)
        {
            if (uiUser.cards[i].isChose)
            {
                uiUser.cards[i].isChose = false;
            }
            uiUser.cards[i].MoveSort(uiUser.uiConfig.tranDealCards[i]);
            uiUser.cards[i].ResetCard();
        }
    }

    /// <summary>
    /// Sends the ids of the selected cards in the order they were chosen. The hand and the table
    /// change only when the server's discard reply arrives in HandleDiscard.
    /// </summary>
    public void ButtonFinishClickListener()
    {
        if (cardsHit == null)
        {
            return;
        }
        List<int> cardIds = new List<int>();
        for (int i = 0; i < cardsHit.Count; i++)
        {
            cardIds.Add(cardsHit[i].id);
        }



        SFSSendDiscardRequest(cardIds, uiUser.player.userName, uiUser.player.displayName);
    }



    /// <summary>
    /// Deselects every chosen card. If it is the local turn and another player's cards are on the
    /// table, the enabled pass button replaces the finish button.
    /// </summary>
    public void ButtonXepLaiClickListener()
    {
        cardsHit.ForEach(a =>
        {
            a.Reset();
        });
        cardsHit.Clear();

        if (isMyTurn && !isNewTurn)
        {
            btFinish.gameObject.SetActive(false);
            btNextTurn.gameObject.SetActive(true);
            btNextTurn.XOInteractable = true;
        }
    }

    public void ButtonCloseClickListener()
    {
        LPopup.OpenPopupOutRoom(LeaveRoomListener);
    }

    public void ButtonStartGame()
    {
        SFSSendStartGameRequest(room);
    }

    /// <summary>
    /// SendBaoSam receives the button's id as the value it sends; both announcement buttons are
    /// hidden after the choice.
    /// </summary>
    public void ButtonSamClickListener(int id)
    {
        SendBaoSam(id);

        gButtonBaoSam.SetActive(false);
        gButtonHuySam.SetActive(false);
    }


    /// <summary>
    /// Callback of the leave popup. It only sends the request; the layer closes when the server
    /// reports the exit in OnUserExitRoomResponse.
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
    /// Removes the listeners before closing so no further server events reach this layer. It
    /// reloads the lobby with this room's id, and shows any stored reason after the layer is
    /// closed.
    /// </summary>
    private void LeaveRoomServerKick(bool isOk)
    {
        if (isOk)
        {
            RemoveListener();
            this.Close();
            var lLobby = UILayerController.Instance.GetLayer<LLobby>();
            if (lLobby != null)
            {
                UILayerController.Instance.CloseAllPopupBottom();
                lLobby.ReloadLobby(room.Id);
            }

            if (!string.IsNullOrEmpty(accessDeniedMesage))
            {
                LPopup.OpenPopup("THÔNG BÁO", this.accessDeniedMesage, true);
            }
        }
    }

    /// <summary>
    /// Callback of the disconnect popup: stops listening, drops the connection and returns to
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

    /// <summary>
    /// When the timer runs out on a lead, the lowest-id card in the hand is discarded
    /// automatically. Example: a hand of 7, 2, 30 discards 2. When other cards are already on the
    /// table, the player passes instead.
    /// </summary>
    private void OnCountDownComplete()
    {
        if (isNewTurn)
        {
            CardItem toDiscard = uiUser.cards.OrderBy(a => a.id).FirstOrDefault();
            SFSSendDiscardRequest(toDiscard.id, uiUser.player.userName, uiUser.player.displayName);
        }
        else
        {
            NextTurn();
        }
    }

    public void OnUserUpdateEvent(UserPlayingInfo newInfo)
    {
        uiUser.UpdateUserInfo(newInfo);
    }

    /// <summary>
    /// Any reply carrying success set to false shows its description, when there is one, and stops,
    /// so none of the handlers below run for it. Replies without a success key go straight to the
    /// command switch.
    /// </summary>
    protected override void OnExtensionResponse(BaseEvent resData)
    {
        var data = (SFSObject)resData.Params["params"];
        string cmd = data.GetUtfString("command");

        if (data.ContainsKey("success"))
        {
            bool isSuccess = data.GetBool("success");
            if (!isSuccess)
            {
                string mesDes = data.GetUtfString("description");
                if (!string.IsNullOrEmpty(mesDes))
                {
                    NotifyController.Instance.Init(mesDes, NotifyController.TypeNotify.Error);
                }
                return;
            }
        }

        switch (cmd)
        {
            case "joinGameAccessDenied":
                HandleJoinGameAccessDenied(data);
                break;
            case "getPlayingInfo":
                HandlePlayingInfo(data);
                break;
            case "dealCard":
                HandleDealCard(data);
                break;
            case "gameOver":
                HandleGameOver(data);
                break;
            case "whiteWin":
                HandleWhiteWin(data);
                break;
            case "updateCurrentTurn":
                HandleUpdateCurrentTurn(data);
                break;
            case "endRound":
                HandleEndRound(data);
                break;
            case "updateMoney":
                HandleUpdateMoney(data);
                break;
            case "updateRoomMaster":
                HandleUpdateRoomMaster(data);
                break;
            case "ready":
                HandlePlayerReady(data);
                break;
            case "startGame":
                HandleStartGame();
                break;
            case "discard":
                HandleDiscard(data);
                break;
            case "nextTurn":
                HandleNextTurn(data);
                break;
            case "sam":
                HandleSam(data);
                break;
            // Both command spellings lead to the same unlock state; the lock case below does the
            // same.
            case "unLockRoom":
            case "unlockGameRoom":
                this.gameData.isLock = false;
                btLock.SetupAll(false);
                break;
            case "lockRoom":
            case "lockGameRoom":
                this.gameData.isLock = true;
                btLock.SetupAll(true);
                break;
            // beKicked is set before leaving so that the exit event that follows does not call
            // LeaveRoomServerKick a second time. An empty reason shows the default kick popup.
            case "roomMasterKick":
                var reasonKickStr = data.GetUtfString("reason");
                this.beKicked = true;
                this.LeaveRoomServerKick(true);
                if (string.IsNullOrEmpty(reasonKickStr))
                {
                    LPopup.OpenPopupBiDuoi();
                }
                else
                {
                    LPopup.OpenPopup("THÔNG BÁO", reasonKickStr, true);
                }

                break;
            // Both spellings remove the player and show the not-enough-money popup, with beKicked
            // set first for the same reason as above.
            case "notEnoughtMoney":
            case "notEnoughMoney":
                this.beKicked = true;
                this.LeaveRoomServerKick(true);
                LPopup.OpenPopupKhongDuTien();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Ignores messages for any room whose name or id differs from the current room.
    /// </summary>
    protected override void OnPublicMessageEvent(BaseEvent resData)
    {
        Room r = (Room)resData.Params["room"];
        if (!r.Name.Equals(this.room.Name) || r.Id != this.room.Id)
        {
            return;
        }

        var data = (SFSObject)resData.Params["data"];
        string cmd = data.GetUtfString("command");
        switch (cmd)
        {
            case "chat":
                HandleChat(data);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Hides the loading indicator that ButtonInviteClickListener showed. A result without a users
    /// key opens the invite layer with an empty list.
    /// </summary>
    protected override void OnUserFindResult(BaseEvent resData)
    {
        UILayerController.Instance.HideLoading();
        List<User> users = new List<User>();
        if (resData.Params.Contains("users"))
        {
            users = (List<User>)resData.Params["users"];
        }

        ((LInviteGame)UILayerController.Instance.ShowLayer(UILayerKey.LInviteGame)).Init(this, users, uiUser.userInfo, this.room, this.esRoomDetail);
    }

    protected override void OnUserEnterRoomResponse(BaseEvent resData)
    {
        // Before the playing info there is no table to seat anyone at; that info lists them.
        if (!this.loadPlayerDone)
        {
            return;
        }

        UserPlayingInfo newUser = new UserPlayingInfo((SFSUser)resData.Params["user"]);

        // The newcomer takes the free seat index from GetIndexNewPlayer and joins as a viewer with
        // no cards and not ready. The seat with the matching position shows them.
        int idxnew = Common.GetIndexNewPlayer(uiPlayers);
        UserPlayer ePlayer = new UserPlayer()
        {
            userName = newUser.userName,
            displayName = newUser.displayName,
            isCurrentWinner = false,
            ready = false,
            numCard = 0,
            position = idxnew,
            isViewer = true,
        };

        gameData.pList.Add(ePlayer);
        var pInGame = uiPlayers.FirstOrDefault(a => a.position == idxnew);
        pInGame.Init(ePlayer, gameData, newUser, this.room, this.esRoomDetail);
        AudioController.Instance.PlayAudio(AudioController.SoundType.JOIN_ROOM);

    }


    /// <summary>
    /// Exit of the local player that was not a kick is the reply to the leave request, so the
    /// loading indicator is hidden and the layer closes.
    /// </summary>
    protected override void OnUserExitRoomResponse(BaseEvent resData)
    {
        SFSUser exitUser = (SFSUser)resData.Params["user"];
        UserPlayingInfo newUser = new UserPlayingInfo(exitUser);
        if (exitUser.IsItMe)
        {
            if (!beKicked)
            {
                UILayerController.Instance.HideLoading();
                LeaveRoomServerKick(true);
            }
        }
        else
        {
            var pInGame = Common.GetPlayerInGame<PlayerInGameBai>(uiPlayers, newUser.userName);
            if (pInGame != null)
            {
                // Closes the user-info popup if it is showing the player who left.
                if (uiUserInfo.gameObject.activeSelf && uiUserInfo.userPlayingInfo.Equals(pInGame.userInfo))
                {
                    if (uiUserInfo.lPopup != null)
                    {
                        uiUserInfo.lPopup.Close();
                    }
                    uiUserInfo.gameObject.SetActive(false);
                }

                // Removes the player from pList by user name before the seat is cleared.
                gameData.pList.RemoveAll(a => a.userName.Equals(pInGame.player.userName));

                pInGame.ClearUI();

                // While waiting, the captain's controls are worked out again, because the player
                // who left may have been the only one ready.
                if (!isPlaying && uiUser.isCaptain)
                {
                    SetupButtonCaptianReady();
                }
            }
        }
    }

    /// <summary>
    /// Ignored until seats exist. Other players' seats are refreshed, and every update, including
    /// the local player's, is passed on to Database.
    /// </summary>
    protected override void OnUserVariablesUpdateEvent(BaseEvent resData)
    {
        if (!this.loadPlayerDone)
        {
            return;
        }

        if (!resData.Params.Contains("user"))
        {
            return;
        }

        SFSUser userVariablesUpdate = (SFSUser)resData.Params["user"];

        UserPlayingInfo newInfo = new UserPlayingInfo(userVariablesUpdate);
        if (!userVariablesUpdate.IsItMe)
        {
            var pInGame = Common.GetPlayerInGame<PlayerInGameBai>(uiPlayers, newInfo.userName);
            if (pInGame != null)
            {
                pInGame.UpdateUserInfo(newInfo);
            }
        }
        Database.Instance.UpdateUserInfo(newInfo);
    }
    protected override void OnRoomVariablesUpdateEvent(BaseEvent resData)
    {
    }





    protected override void OnConnectionLostResponse(BaseEvent resData)
    {
        LPopup.OpenPopupDisconnect(CloseConnection);
    }

    /// <summary>
    /// Order matters: the connection is set before listeners are added, and the table is cleared
    /// before the playing-info request is sent, since that reply seats everyone. The heartbeat
    /// coroutine starts once per Init.
    /// </summary>
    public void Init(SmartFox server, Room curRoom, GameClientData game, ESRoomDetail esRoomDetail)
    {
        SFSInit(server);
        AddListener();
        ClearUI();
        room = curRoom;
        gameClientData = game;
        this.esRoomDetail = esRoomDetail;

        Common.SetButtonSoundStatus(btSound);

        xoCountDown.Init(16);

        chatDatas = new List<ChatData>();

        SFSSendGetPlayingInfoRequest(string.Empty);

        txtSoPhong.text = "Số phòng: " + curRoom.Id;

        txtGoldCuoc.text = "Mức cược: " + Common.ConvertStringMoney(esRoomDetail.roomBet);

        txtId.gameObject.SetActive(false);


        StartCoroutine(SendHeartBeat());


        typeCards = TypeCards.None;

        xoButtons.ForEach(a =>
        {
            a.CheckTab();
        });

    }

    /// <summary>
    /// Counts active other seats that are ready. With at least one ready, the captain gets the
    /// start button; with none, the captain falls back to the waiting state set by Ready.
    /// </summary>
    private void SetupButtonCaptianReady()
    {
        int countReady = uiPlayers.Count(a => a.isReady && a.gameObject.activeSelf);

        if (countReady > 0)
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
    /// Waiting state: the captain sees the waiting text and no ready button, a non-captain sees the
    /// ready button, and the announcement buttons are hidden.
    /// </summary>
    private void Ready()
    {
        gCapReadyText.SetActive(uiUser.isCaptain);
        gButtonStart.SetActive(false);
        gButtonReady.SetActive(!uiUser.isCaptain);

        gMyReady.SetActive(false);

        gButtonBaoSam.SetActive(false);
        gButtonHuySam.SetActive(false);
    }



    /// <summary>
    /// Resets the kick, loaded and message flags so a reused layer starts fresh, empties every
    /// seat, stops the timer and hides the table cards.
    /// </summary>
    private void ClearUI()
    {
        beKicked = false;
        loadPlayerDone = false;
        accessDeniedMesage = string.Empty;
        uiUserInfo.gameObject.SetActive(false);

        uiPlayers.ForEach(a =>
        {
            a.ClearUI();
        });

        StopCountDown();

        cardsHit = new List<CardItem>();
        idCardsInTabble = new List<int>();

        gMyReady.SetActive(false);
        gCapReadyText.SetActive(false);

        btFinish.gameObject.SetActive(true);
        btNextTurn.gameObject.SetActive(false);

        gButtonBaoSam.SetActive(false);
        gButtonHuySam.gameObject.SetActive(false);

        btFinish.XOInteractable = false;
        btSortCard.XOInteractable = false;

        // lastTurn is given a new object here, so the null checks before SetRunTime do not skip it
        // after a clear.
        lastTurn = new PlayerInGameBai();

        cards.ForEach(a =>
        {
            a.HideCard();
        });
        cards.Clear();
    }


    /// <summary>
    /// Records the pass locally before asking the server; HandleNextTurn later confirms it and
    /// stops the timer.
    /// </summary>
    public void NextTurn()
    {
        this.isNextTurn = true;
        SFSSendNextTurnRequest();
    }

    /// <summary>
    /// Stops the local timer before sending the announcement, and hides both announcement buttons.
    /// </summary>
    public void SendBaoSam(int sam)
    {
        StopCountDown();
        SFSSendBaoSamRequest(sam);

        gButtonBaoSam.SetActive(false);
        gButtonHuySam.SetActive(false);
    }

    /// <summary>
    /// Stores the reason for the popup. If the open animation is still running, OnLayerOpenDone
    /// does the leave later.
    /// </summary>
    private void HandleJoinGameAccessDenied(SFSObject sfo)
    {
        accessDeniedMesage = sfo.GetUtfString("reason");
        beKicked = true;

        if (isLayerAnimOpenDone)
        {
            LeaveRoomServerKick(true);
        }
    }

    /// <summary>
    /// Rebuilds gameData and seats everyone before loadPlayerDone is set, so the handlers it gates
    /// never see an unseated table. isPlaying is true only for the state "playing".
    /// </summary>
    private void HandlePlayingInfo(SFSObject sfo)
    {
        gameData = new ESUserPlayer();
        gameData.SetUserPlayer(sfo);

        isPlaying = gameData.gameState.Equals("playing");

        UpdatePosClient();

        this.loadPlayerDone = true;

        // Only the "waiting" state shows ready controls; any other state hides both the ready and
        // start buttons.
        if (gameData.gameState.Equals("waiting"))
        {
            Ready();
        }
        else
        {
            gButtonReady.SetActive(false);
            gButtonStart.SetActive(false);
        }

        Database.Instance.UpdateUserInfo(uiUser.userInfo);


        btLock.SetupAll(gameData.isLock);
        btInvite.SetupAll(uiUser.isCaptain);
    }

    /// <summary>
    /// For the local player this shows the ready marker and hides the ready button. For another
    /// player, if the captain's waiting text is visible, the first ready player swaps it for the
    /// start button.
    /// </summary>
    private void HandlePlayerReady(SFSObject sfo)
    {
        if (!this.loadPlayerDone)
        {
            return;
        }

        if (sfo.ContainsKey("userName"))
        {
            string playerReady = sfo.GetUtfString("userName");

            if (playerReady.Equals(uiUser.player.userName))
            {
                uiUser.isReady = true;
                uiUser.SetStatus("Sẵn sàng");
                this.gMyReady.gameObject.SetActive(true);
                gButtonReady.SetActive(false);
            }
            else
            {
                var player = Common.GetPlayerInGame<PlayerInGameBai>(uiPlayers, playerReady);
                if (player != null)
                {
                    player.isReady = true;
                    player.SetStatus("Sẵn sàng");
                    if (gCapReadyText.activeSelf)
                    {
                        this.gCapReadyText.SetActive(false);
                        this.gButtonStart.SetActive(true);
                    }
                }
            }
        }
    }

    private void HandleStartGame()
    {
        isPlaying = true;
    }

    /// <summary>
    /// isSam equal to 1 shows the announce status and any other value shows the cancel status. The
    /// local player's announcement also clears isFirst, so gFirst stays hidden on their turns.
    /// </summary>
    private void HandleSam(SFSObject sfo)
    {
        if (sfo.ContainsKey("userName"))
        {
            string playerReady = sfo.GetUtfString("userName");
            int isSam = sfo.GetInt("isSam");

            if (playerReady.Equals(uiUser.player.userName))
            {
                if (isSam == 1)
                {
                    uiUser.ShowSamStatus("Báo sâm");
                    this.isFirst = false;
                }
                else
                {
                    uiUser.ShowSamStatus("Hủy sâm");
                }
            }
            else
            {
                if (isSam == 1)
                {
                    var player = Common.GetPlayerInGame<PlayerInGameBai>(uiPlayers, playerReady);
                    if (player != null)
                    {
                        player.ShowSamStatus("Báo sâm");
                    }
                }
                else
                {
                    var player = Common.GetPlayerInGame<PlayerInGameBai>(uiPlayers, playerReady);
                    if (player != null)
                    {
                        player.ShowSamStatus("Hủy sâm");
                    }
                }
            }
        }
    }
    /// <summary>
    /// The reply names one player whose money rose and one whose money fell. Each named player's
    /// coin display is set from its parsed amount, and players without a seat are skipped.
    /// </summary>
    private void HandleUpdateMoney(SFSObject sfo)
    {
        if (!this.loadPlayerDone)
        {
            return;
        }
        var addMoneyObj = new AddMoney();
        addMoneyObj.SetAddMoney(sfo);

        if (addMoneyObj.plusName.Equals(uiUser.player.userName))
        {
            uiUser.uiTDCoin.Init(double.Parse(addMoneyObj.plusMoney));
        }
        else
        {
            PlayerInGameBai pAdd = Common.GetPlayerInGame<PlayerInGameBai>(uiPlayers, addMoneyObj.plusName);
            if (pAdd != null)
            {
                pAdd.uiTDCoin.Init(double.Parse(addMoneyObj.plusMoney));
            }
        }

        if (addMoneyObj.subName.Equals(uiUser.player.userName))
        {
            uiUser.uiTDCoin.Init(double.Parse(addMoneyObj.subMoney));
        }
        else
        {
            PlayerInGameBai pSub = Common.GetPlayerInGame<PlayerInGameBai>(uiPlayers, addMoneyObj.subName);
            if (pSub != null)
            {
                pSub.uiTDCoin.Init(double.Parse(addMoneyObj.subMoney));
            }
        }
    }

    /// <summary>
    /// Hides the ready and start controls and shows the game id if one is sent. The captain is
    /// marked ready and playing, because captains never press ready.
    /// </summary>
    private void HandleDealCard(SFSObject sfo)
    {
        gButtonStart.SetActive(false);
        gButtonReady.SetActive(false);
        this.gMyReady.gameObject.SetActive(false);
        if (sfo.ContainsKey("vanId"))
        {
            txtId.text = sfo.GetUtfString("vanId");
            txtId.gameObject.SetActive(true);
        }

        if (uiUser.isCaptain)
        {
            uiUser.isReady = true;
            uiUser.isPlaying = true;
        }
        else
        {
            int index = uiPlayers.FindIndex(a => a.isCaptain);
            uiPlayers[index].isReady = true;
            uiPlayers[index].isPlaying = true;
        }

        if (sfo.ContainsKey("isFirst"))
        {
            isFirst = sfo.GetBool("isFirst");
        }
        // A new game starts on an empty table, so its first play is a lead.
        isNewTurn = true;

        List<int> cardIds = new List<int>();
        if (sfo.ContainsKey("cards"))
        {
            cardIds = sfo.GetIntArray("cards").ToList();
        }
        AudioController.Instance.PlayAudio(AudioController.SoundType.DEAL_CARD);

        // The local hand is dealt, and the timer started, only if the local player was ready.
        // Every active, ready other seat gets a deal animation built from the same id list.
        if (uiUser.isReady)
        {
            StartCountDown();
            uiUser.isPlaying = true;
            StartCoroutine(Common.ShuffleCard(cardIds, uiUser.uiConfig.tranDealCards, uiUser.cards, transCardAppear, true));
        }

        for (int i = 0; i < uiPlayers.Count; i++)
        {
            if (uiPlayers[i].gameObject.activeSelf && uiPlayers[i].isReady)
            {
                uiPlayers[i].isPlaying = true;
                StartCoroutine(Common.ShuffleCard(cardIds, uiPlayers[i].uiConfig.tranDealCards, uiPlayers[i].cards, transCardAppear, false));
            }

        }


        StartCoroutine(WaitDealDone());
    }

    /// <summary>
    /// Clears all status texts, waits 0.8 seconds for the deal, then sets every other seat's card
    /// count to 10.
    /// </summary>
    private IEnumerator WaitDealDone()
    {
        uiPlayers.ForEach(a =>
        {
            a.SetStatus(string.Empty);
        });
        uiUser.SetStatus(string.Empty);


        yield return new WaitForSeconds(.8f);

        uiPlayers.ForEach(a =>
        {
            a.SetCountCard(10);
        });

        // The announcement, sort and finish controls are enabled only for a local player who was
        // dealt in. All ready flags are then cleared so the next game needs new ready presses.
        gButtonBaoSam.SetActive(uiUser.isReady);
        gButtonHuySam.SetActive(uiUser.isReady);

        btSortCard.XOInteractable = uiUser.isReady;
        btFinish.XOInteractable = uiUser.isReady;

        uiUser.isReady = false;
        uiPlayers.ForEach(a =>
        {
            a.isReady = false;
        });
    }

    /// <summary>
    /// Every message is kept in chatDatas for a chat window opened later, shown above the sender's
    /// seat, and added to the window straight away if it is open.
    /// </summary>
    private void HandleChat(SFSObject sfo)
    {
        if (!this.loadPlayerDone)
        {
            return;
        }

        ChatData chatData = new ChatData(sfo);
        chatDatas.Add(chatData);
        if (chatData.userName.Equals(uiUser.userInfo.userName))
        {
            uiUser.ShowChat(chatData.chat);
        }
        else
        {
            var player = Common.GetPlayerInGame<PlayerInGameBai>(uiPlayers, chatData.userName);
            if (player != null)
            {
                player.ShowChat(chatData.chat);
            }
        }

        if (uiGameChatController.gameObject.activeSelf)
        {
            uiGameChatController.AddChat(chatData);
        }
    }

    /// <summary>
    /// Records the new captain in gameData. Captains do not ready, so the new captain's ready flag
    /// and status are cleared.
    /// </summary>
    private void HandleUpdateRoomMaster(SFSObject sfo)
    {
        if (!this.loadPlayerDone)
        {
            return;
        }

        if (sfo.ContainsKey("roomMaster"))
        {
            string newCapitan = sfo.GetUtfString("roomMaster");
            if (this.gameData != null)
            {
                this.gameData.roomMaster = newCapitan;
            }

            if (newCapitan.Equals(uiUser.player.userName))
            {
                uiUser.SetCaptain(true);

                if (uiUser.isReady)
                {
                    uiUser.isReady = false;
                    uiUser.SetStatus(string.Empty);
                }
                btInvite.SetupAll(true);
                // If the local player becomes captain while ready controls are showing, those are
                // swapped for the captain's start or waiting controls.
                if (gButtonReady.activeSelf || gMyReady.activeSelf)
                {
                    SetupButtonCaptianReady();
                }
            }
            else
            {
                var player = Common.GetPlayerInGame<PlayerInGameBai>(uiPlayers, newCapitan);
                if (player != null)
                {
                    player.SetCaptain(true);
                    if (player.isReady)
                    {
                        player.isReady = false;
                        player.SetStatus(string.Empty);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Any discard ends the lead state and clears isFirst. The discarded ids and their type become
    /// the cards the next play must beat.
    /// </summary>
    private void HandleDiscard(SFSObject sfo)
    {
        if (!this.loadPlayerDone)
        {
            return;
        }

        gFirst.SetActive(false);
        if (sfo.ContainsKey("userIDDiscard"))
        {
            this.isFirst = false;
            string userDiscard = sfo.GetUtfString("userIDDiscard");
            isNewTurn = false;
            // For the local player's discard: stop the timer, draw the cards on the table, empty
            // the selection and lay the remaining hand out again.
            if (userDiscard.Equals(uiUser.player.userName))
            {
                StopCountDown();
                if (sfo.ContainsKey("cardValues"))
                {
                    idCardsInTabble = sfo.GetIntArray("cardValues").ToList();
                    typeCards = Common.GetTypeCardsLogic(idCardsInTabble);
                    cards.ForEach(a =>
                    {
                        a.HideCard();
                    });

                    Common.SetCurrentTurn(true, esRoomDetail.hideCard, uiUser, cards, idCardsInTabble, transCardAppear);

                    cardsHit.Clear();
                    Common.ReSortCard(uiUser.cards, uiUser.uiConfig.tranDealCards);

                    // One card left triggers the one-card status when at least two other seats are
                    // active with card lists.
                    if (uiUser.cards.Count == 1)
                    {
                        int countPlaying = uiPlayers.Count(a => a.gameObject.activeSelf && a.cards != null);
                        if (countPlaying >= 2)
                        {
                            uiUser.ShowSamStatus("Báo 1 lá");
                        }
                    }
                }
            }
            else
            {
                var player = Common.GetPlayerInGame<PlayerInGameBai>(uiPlayers, userDiscard);

                if (sfo.ContainsKey("cardValues") && player != null)
                {
                    idCardsInTabble = sfo.GetIntArray("cardValues").ToList();
                    typeCards = Common.GetTypeCardsLogic(idCardsInTabble);
                    Common.SetCurrentTurn(false, esRoomDetail.hideCard, player, cards, idCardsInTabble, transCardAppear);

                    // Lowers the other player's shown card count by the number of cards they
                    // discarded.
                    if (idCardsInTabble != null)
                    {
                        player.DegreeCards(idCardsInTabble.Count);
                    }

                    // Another player with one card left gets the status if two or more other seats
                    // are active and the local player still holds cards, or if three or more are
                    // active.
                    if (player.cards.Count == 1)
                    {
                        int countPlaying = uiPlayers.Count(a => a.gameObject.activeSelf && a.cards != null);
                        if (countPlaying >= 2 && uiUser.cards.Count > 0)
                        {
                            player.ShowSamStatus("Báo 1 lá");
                        }
                        else if (countPlaying >= 3)
                        {
                            player.ShowSamStatus("Báo 1 lá");
                        }
                    }
                }

            }
        }
    }

    /// <summary>
    /// Shows the pass status on whoever passed. For the local player it also confirms isNextTurn
    /// and stops the timer.
    /// </summary>
    private void HandleNextTurn(SFSObject sfo)
    {
        if (!this.loadPlayerDone)
        {
            return;
        }

        gFirst.SetActive(false);
        if (sfo.ContainsKey("userName"))
        {
            string nextUser = sfo.GetUtfString("userName");
            if (nextUser.Equals(uiUser.player.userName))
            {
                isNextTurn = true;
                uiUser.SetStatus("Bỏ lượt");
                StopCountDown();
            }
            else
            {
                var player = Common.GetPlayerInGame<PlayerInGameBai>(uiPlayers, nextUser);
                if (player != null)
                {
                    player.SetStatus("Bỏ lượt");
                }
            }
        }
    }

    /// <summary>
    /// Stops the previous seat's timer first. On the local turn the pass flag is cleared, the
    /// countdown restarts and CheckButton picks the discard or pass button; on other turns a
    /// disabled pass button is shown.
    /// </summary>
    private void HandleUpdateCurrentTurn(SFSObject sfo)
    {
        if (!this.loadPlayerDone)
        {
            return;
        }

        if (sfo.ContainsKey("currentTurn"))
        {
            string currentUser = sfo.GetUtfString("currentTurn");

            isMyTurn = currentUser.Equals(uiUser.player.userName);

            if (lastTurn != null)
            {
                lastTurn.SetRunTime(false);
            }

            if (isMyTurn)
            {
                isNextTurn = false;
                uiUser.SetStatus(string.Empty);
                StartCountDown();
                CheckButton();

                lastTurn = uiUser;

                gFirst.SetActive(this.isFirst);
            }
            else
            {
                btFinish.gameObject.SetActive(false);
                btNextTurn.gameObject.SetActive(true);
                btNextTurn.XOInteractable = false;
                StopCountDown();
            }

            // If the named player has a seat in uiPlayers, their status is cleared, their timer
            // starts, and they become lastTurn.
            var player = Common.GetPlayerInGame<PlayerInGameBai>(uiPlayers, currentUser);

            if (player != null)
            {
                player.SetStatus(string.Empty);
                player.SetRunTime(true);
                lastTurn = player;
            }
        }
    }

    /// <summary>
    /// A finished round empties the table and sets isNewTurn, so the next play is a lead. The
    /// player named in the reply gets the finish button shown.
    /// </summary>
    private void HandleEndRound(SFSObject sfo)
    {
        if (!this.loadPlayerDone)
        {
            return;
        }

        gFirst.SetActive(false);
        this.gButtonBaoSam.SetActive(false);
        this.gButtonHuySam.SetActive(false);

        cards.ForEach(a =>
        {
            a.HideCard();
        });
        cards.Clear();

        uiPlayers.ForEach(a =>
        {
            a.SetStatus(string.Empty);
        });
        uiUser.SetStatus(string.Empty);

        idCardsInTabble = new List<int>();
        isNewTurn = true;

        if (sfo.ContainsKey("userName"))
        {
            if (uiUser.player.userName.Equals(sfo.GetUtfString("userName")))
            {
                btFinish.enabled = true;
                btFinish.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Resets the local seat, locks every play button and stops all timers before the result
    /// sequence starts.
    /// </summary>
    private void HandleGameOver(SFSObject sfo)
    {
        if (!this.loadPlayerDone)
        {
            return;
        }

        uiUser.ResetPlayer();

        btFinish.gameObject.SetActive(false);
        btFinish.XOInteractable = false;

        btNextTurn.XOInteractable = false;
        btNextTurn.gameObject.SetActive(true);
        btSortCard.XOInteractable = false;

        if (lastTurn != null)
        {
            lastTurn.SetRunTime(false);
        }

        StopCountDown();

        gameOverStatus = ESGameOverStatus.NORMAL;

        esGameOver = new ESGameOver(sfo);

        StartCoroutine(GameOverCoroutine(esGameOver));
    }

    /// <summary>
    /// Waits 0.8 seconds, reveals hands for 1.5 seconds, then clears the table and shows the
    /// results.
    /// </summary>
    private IEnumerator GameOverCoroutine(ESGameOver gOver)
    {
        yield return new WaitForSeconds(0.8f);

        ShowCardGameOver(gOver.playerList, gOver.winners);
        yield return new WaitForSeconds(1.5f);
        ClearCardInRoom();

        ShowGameOverPopup();
    }

    /// <summary>
    /// Same button and timer reset as HandleGameOver, but it stores ESWhiteWin and sets
    /// gameOverStatus so the popup reads this data.
    /// </summary>
    private void HandleWhiteWin(SFSObject sfo)
    {
        if (!this.loadPlayerDone)
        {
            return;
        }

        uiUser.ResetPlayer();

        btFinish.gameObject.SetActive(false);
        btFinish.XOInteractable = false;

        btNextTurn.XOInteractable = false;
        btNextTurn.gameObject.SetActive(true);
        btSortCard.XOInteractable = false;

        if (lastTurn != null)
        {
            lastTurn.SetRunTime(false);
        }

        StopCountDown();

        gameOverStatus = ESGameOverStatus.WHITE_WIN;

        esWhiteWin = new ESWhiteWin(sfo);

        StartCoroutine(WhiteWinCoroutine(esWhiteWin));
    }

    /// <summary>
    /// The win layer opens at once with the winning cards. A one-name winner list lets
    /// ShowCardGameOver label statuses, and hands stay shown for 2 seconds before the table clears.
    /// </summary>
    private IEnumerator WhiteWinCoroutine(ESWhiteWin gOver)
    {
        ((LWhiteWin)UILayerController.Instance.ShowLayer(UILayerKey.LWhiteWin)).Init(esWhiteWin.cards.ToArray(), Common.GetTypeWhiteWinSamLoc(gOver.whiteWinType));
        var listWinner = new List<string>();
        listWinner.Add(gOver.winner);
        ShowCardGameOver(gOver.playerList, listWinner);
        yield return new WaitForSeconds(2f);
        ClearCardInRoom();

        ShowGameOverPopup();
    }

    /// <summary>
    /// Re-initialises the timer to 16 on every start, so each turn begins with the full time.
    /// </summary>
    private void StartCountDown()
    {
        xoCountDown.Init(16f);


        this.gCountDown.SetActive(true);

        xoCountDown.StartCountDown();
    }

    private void StopCountDown()
    {
        xoCountDown.StopCountDown();

        this.gCountDown.SetActive(false);
    }

    /// <summary>
    /// Hides and forgets the table cards and empties both the selection and the last-discard ids,
    /// so the next game starts with a lead.
    /// </summary>
    private void ClearCardInRoom()
    {
        cards.ForEach(a =>
        {
            a.HideCard();
        });
        cards.Clear();

        cardsHit = new List<CardItem>();
        idCardsInTabble = new List<int>();
    }

    /// <summary>
    /// CheckSamLogic decides whether the current selection may be played against the table. The
    /// finish and pass buttons are always shown the opposite way from each other.
    /// </summary>
    private void CheckButton()
    {
        bool isFinish = Common.CheckSamLogic(idCardsInTabble, cardsHit, typeCards, isNewTurn);

        btFinish.gameObject.SetActive(isFinish);
        btFinish.XOInteractable = isFinish;

        btNextTurn.XOInteractable = !isFinish;
        btNextTurn.gameObject.SetActive(!isFinish);
    }

    /// <summary>
    /// The local player must appear both in pList and among the room's users, matched by uid. If
    /// either is missing, the player is treated as removed, with the leave put off until the open
    /// animation ends.
    /// </summary>
    public void UpdatePosClient()
    {
        List<UserPlayingInfo> uInRoom = Common.GetUserInCurrentRoom(room);
        string myId = Database.Instance.UserInfo().uid;

        UserPlayer currentUserPlay = gameData.pList.FirstOrDefault(a => a.userName.Equals(myId));
        UserPlayingInfo currentUserPIn = uInRoom.FirstOrDefault(a => a.userName.Equals(myId));

        if (currentUserPlay == null || currentUserPIn == null)
        {
            this.accessDeniedMesage = "Bạn bị đuổi khỏi phòng";
            this.beKicked = true;

            if (isLayerAnimOpenDone)
            {
                LeaveRoomServerKick(true);
            }
            return;
        }

        uiUser.Init(currentUserPlay, gameData, currentUserPIn, this.room, esRoomDetail);

        // Seats are arranged relative to the local player's position. All are hidden, and only
        // those matching another player in pList are shown again; a list of one player leaves them
        // all hidden.
        Common.CalculatorPosPlayer(uiUser.player.position, uiPlayers);

        uiPlayers.ForEach(a =>
        {
            a.gameObject.SetActive(false);
        });

        if (gameData.pList.Count <= 1)
        {
            return;
        }

        for (int i = 0; i < gameData.pList.Count; i++)
        {
            if (!gameData.pList[i].userName.Equals(uiUser.player.userName))
            {
                // Each other player is looked up by position in pList and by name among the room's
                // users, and their seat is found by position.
                UserPlayer uPlayer = gameData.pList.FirstOrDefault(a => a.position == gameData.pList[i].position);
                UserPlayingInfo userInfo = uInRoom.FirstOrDefault(a => a.userName.Equals(uPlayer.userName));
                PlayerInGameBai pGame = uiPlayers.FirstOrDefault(a => a.position == gameData.pList[i].position);

                UpdatePosUser(uPlayer, userInfo, pGame);
            }
        }
    }

    /// <summary>
    /// Shows the seat and binds it to the player and their room info.
    /// </summary>
    public void UpdatePosUser(UserPlayer player, UserPlayingInfo userInfo, PlayerInGameBai pGame)
    {
        pGame.gameObject.SetActive(true);
        pGame.Init(player, gameData, userInfo, room, esRoomDetail);
    }


    /// <summary>
    /// Show game over
    /// </summary>
    private void ShowGameOverPopup()
    {
        // Clears isPlaying first. One result row is built per listed player, using the avatar from
        // their seat, or null if the player no longer has a seat.
        isPlaying = false;
        List<MGameOverData> mDatas = new List<MGameOverData>();
        switch (gameOverStatus)
        {
            case ESGameOverStatus.NORMAL:
                foreach (var e in esGameOver.playerList)
                {
                    PlayerInGameBai player = e.userName.Equals(uiUser.userInfo.userName) ? uiUser : Common.GetPlayerInGame<PlayerInGameBai>(uiPlayers, e.userName);
                    Sprite avatar = player != null ? player.imgAvatar.sprite : null;
                    mDatas.Add(new MGameOverData(e, avatar, true));
                }
                break;
            case ESGameOverStatus.WHITE_WIN:
                foreach (var e in esWhiteWin.playerList)
                {
                    PlayerInGameBai player = e.userName.Equals(uiUser.userInfo.userName) ? uiUser : Common.GetPlayerInGame<PlayerInGameBai>(uiPlayers, e.userName);
                    Sprite avatar = player != null ? player.imgAvatar.sprite : null;
                    mDatas.Add(new MGameOverData(e, avatar, true));
                }

                // Hides the white-win layer before the result layer opens.
                if (UILayerController.Instance.IsLayerExisted(UILayerKey.LWhiteWin))
                {
                    UILayerController.Instance.HideLayer(UILayerKey.LWhiteWin);
                }
                break;
            default:
                break;
        }

        ((LGameOver)UILayerController.Instance.ShowLayer(UILayerKey.LGameOver)).Init(mDatas);
        // gameOverStatus goes back to NORMAL, and ResetData returns the table to its waiting
        // state.
        gameOverStatus = ESGameOverStatus.NORMAL;

        ResetData();
    }

    /// <summary>
    /// Hides the table cards. The local player's coin display is set from the final money; other
    /// seated players get a win or lose status, and their hand and money are revealed.
    /// </summary>
    private void ShowCardGameOver(List<PlayerObject> playerList, List<string> winner)
    {
        cards.ForEach(a =>
        {
            a.HideCard();
        });

        for (int i = 0; i < playerList.Count; i++)
        {
            if (playerList[i].userName.Equals(uiUser.player.userName))
            {

                uiUser.uiTDCoin.Init(double.Parse(playerList[i].money));
            }
            else
            {
                var player = Common.GetPlayerInGame<PlayerInGameBai>(uiPlayers, playerList[i].userName);
                if (player != null)
                {
                    player.SetStatus(winner.Contains(player.player.userName) ? "Thắng" : "Thua");
                    player.ShowCardGameOver(playerList[i].cards, playerList[i].money);
                }

            }
        }
    }

    /// <summary>
    /// Only active seats that took part in the game are reset. The timer is re-initialised, and the
    /// captain or waiting controls are restored.
    /// </summary>
    private void ResetData()
    {
        uiUser.ResetPlayer();

        foreach (var item in uiPlayers)
        {
            if (item.gameObject.activeSelf && item.isPlaying)
            {
                item.ResetPlayer();
            }
        }

        xoCountDown.Init(16);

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
    /// Called when a hand card is selected or deselected. The buttons are checked again only on the
    /// local turn, because CheckButton drives the discard and pass buttons.
    /// </summary>
    public void OnActionAddCardSamListener(CardItem card, bool isChoose)
    {
        if (isChoose)
        {
            cardsHit.Add(card);
        }
        else
        {
            cardsHit.Remove(card);
        }


        if (isMyTurn)
        {
            CheckButton();
        }
    }
}
