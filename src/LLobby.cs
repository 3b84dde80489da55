/*
 * Runs the lobby screen for one game. Init stores the user, lobby room, filter and game config,
 * binds the server connection, fills the header labels and starts two coroutines, one of which
 * refreshes the room list every 30 seconds while the lobby is the current layer. Room-list replies
 * are deduplicated, sorted and loaded into the scroll view, and a pending fast play picks one
 * eligible room at random. The isJoinGameRoom flag ties the join, create, error and exit handlers
 * together: it is set before a game-room request, picks how a join reply is read, and is cleared
 * on failure or when the user's room exit opens the game layer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Invitation;
using Sfs2X.Entities.Variables;
using Sfs2X.Util;
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Requests;
using Sfs2X;
using System.Linq;

public class LLobby : UILayerSmartfox
{
    [Space(20)]
    public Image imgAvt;
    public Text txtName;
    public Text txtID;
    public Text txtGold;
    public Text txtKetSat;
    public LoopVerticalScrollRect scroll;
    public MessageInfo msgInfo;
    public GameObject gButtonCreateRoom;

    public Text txtMailBt;
    public GameObject gMailBt;

    //
    MUserLogin mUserData;
    GameClientData gameClientData;
    ESRoomDetail roomDetail;
    public ESRoomList esRoomList;

    /// <summary>
    /// Its Id is the second argument of every game-room join request, and it is handed to the
    /// invite popup; it is replaced when a join reply arrives with isJoinGameRoom unset.
    /// </summary>
    Room roomLobby;
    /// <summary>
    /// Set from a game-room join reply and passed to LoadLayerGame when the later exit event
    /// arrives.
    /// </summary>
    Room roomGame;

    /// <summary>
    /// True while a game-room join or create is pending, from the request until an error, a reply
    /// without room details, or the exit event that opens the game.
    /// </summary>
    bool isJoinGameRoom = false;
    /// <summary>
    /// Set by FastPlayClickListener and consumed by the next room-list reply, which clears it
    /// whether or not a room is found.
    /// </summary>
    bool isFastPlay = false;

    public List<XOControlButton> xoControls;

    /// <summary>
    /// Loaded per game in Init, where fields for features the game lacks are overwritten, and sent
    /// with find requests only when the create-room button is shown.
    /// </summary>
    DLobbyFillter lobbyFillter;
    #region BASE UI LAYER CONTROLLER

    public override void StartLayer()
    {
        base.StartLayer();
    }

    public override void ShowLayer()
    {
        base.ShowLayer();
        // Paired with the unsubscribe in BeforeHideLayer, so the gold label follows user updates
        // only while this layer is shown.
        Database.Instance.OnUserUpdateEvent += OnUserUpdateEvent;

        xoControls.ForEach(a => { a.CheckTab(); });
    }

    public override void EnableLayer()
    {
        base.EnableLayer();
        msgInfo.Continue();
    }

    public override void ReloadLayer()
    {
        base.ReloadLayer();
        // Refreshes the mail badge from the stored login data; before Init, mUserData is null and
        // CheckNotificationMail does nothing.
        CheckNotificationMail(mUserData);
    }

    public override void BeforeHideLayer()
    {
        base.BeforeHideLayer();
        Database.Instance.OnUserUpdateEvent -= OnUserUpdateEvent;
    }

    //
    public override void HideLayer()
    {
        base.HideLayer();
        // Resets the selected game to 0 and drops the loaded rooms, so a later Init starts from
        // fresh data.
        Database.Instance.currentGame = 0;
        scroll.RemoveCells();
        esRoomList = null;
    }

    public override void OnLayerSlideHideDone()
    {
        UILayerController.Instance.HideLoading();
        MenuTopJackpot.Instance.Hide();
        MenuTableTopJackpot.Instance.Hide();
        base.OnLayerSlideHideDone();
    }

    public override void OnLayerReOpenDone()
    {
        base.OnLayerReOpenDone();
        MenuTopJackpot.Instance.ReShow();
        MenuTableTopJackpot.Instance.Show();
    }


    public override void Close()
    {
        // RemoveListener also stops the refresh and heartbeat coroutines and clears both flags
        // before the connection is dropped.
        RemoveListener();
        SFSDisconnect();
        base.Close();
    }

    protected override void RemoveListener()
    {
        base.RemoveListener();
        isFastPlay = false;
        isJoinGameRoom = false;
        // Stops every coroutine on this component, which ends the endless SendGetRoomList and
        // SendHeartBeat loops started by Init and the lobby join reply.
        StopAllCoroutines();
    }
    #endregion

    #region ButtonFunction
    void CloseConnection(bool isOk)
    {
        // Callback of the disconnect popup; it tears down and returns to login only when the user
        // confirms.
        if (isOk)
        {
            SFSDisconnect();

            RemoveListener();
            UILayerController.Instance.GotoLogin();
        }
    }
    #region MAIL
    public void ButtonMailClickListener()
    {
        UILayerController.Instance.ShowLoading();
        SendRequest.SendMailPageRequest(1, 30);
    }
    #endregion
    public void FastPlayClickListener()
    {
        UILayerController.Instance.ShowLoading();
        // Fast play sends an ordinary refresh; the room is chosen in OnRoomFindResponse, which
        // also hides the loading overlay if nothing fits.
        isFastPlay = true;
        ButtonRefressClickListener();
    }

    public void ButtonFillterClickListener()
    {
        LFillterLobby page = (LFillterLobby)UILayerController.Instance.ShowLayer(UILayerKey.LFillterLobby);
        page.Init(lobbyFillter, gameClientData, delegate
        {
            ButtonRefressClickListener();
        });
    }

    public void ButtonRefressClickListener()
    {
        // The filter is sent only when the create-room button is active, which Init sets from
        // gameClientData.haveCreateRoom; otherwise the request carries null.
        SFSFindGameRequest(gameClientData.groupId, gButtonCreateRoom.activeSelf ? lobbyFillter : null);
    }

    public void ButtonChuyenQuyListener()
    {
        LPurchaseInfo page = (LPurchaseInfo)UILayerController.Instance.ShowLayer(UILayerKey.LPurchaseInfo);
        page.Init(LPurchaseInfo.Tab.ChangeMoney, 0);
    }

    public void ButtonFindClickListener()
    {
        LCreateLobby page = (LCreateLobby)UILayerController.Instance.ShowLayer(UILayerKey.LCreateLobby);
        page.Init(false, string.Empty);
    }

    public void ButtonCreateClickListener()
    {
        LCreateLobby page = (LCreateLobby)UILayerController.Instance.ShowLayer(UILayerKey.LCreateLobby);
        page.Init(true, string.Empty);
    }

    public void ButtonPurchaseListener()
    {
        Database.Instance.ButtonBuyClickListener();
    }

    public void ButtonRewardClickListener()
    {
        LPurchaseInfo page = (LPurchaseInfo)UILayerController.Instance.ShowLayer(UILayerKey.LPurchaseInfo);
        page.Init(LPurchaseInfo.Tab.Reward, 0);
    }

    public void ButtonAgentClickListner()
    {
        LPurchaseInfo page = (LPurchaseInfo)UILayerController.Instance.ShowLayer(UILayerKey.LPurchaseInfo);
        page.Init(LPurchaseInfo.Tab.Agent, 0);
    }


    public void ButtonUpdateClickListener()
    {
        UILayerController.Instance.ShowLayer(UILayerKey.LTransferGO);
    }

    public void ButtonSaveMoneyClickListener()
    {
        LUserInfo page = (LUserInfo)UILayerController.Instance.ShowLayer(UILayerKey.LUserInfo);
        page.Init(LUserInfo.Tab.Safe);
    }

    public void ButtonUserInfoClickListener()
    {
        // When lock_all is set in the lock settings, the profile layer does not open.
        if (Database.Instance.LockSetting().lock_all)
            return;
        LUserInfo page = (LUserInfo)UILayerController.Instance.ShowLayer(UILayerKey.LUserInfo);
        page.Init(LUserInfo.Tab.UserInfo);
    }

    public void ButtonLogoutListener()
    {
        LPopup.OpenPopup("Xác nhận", "Bạn có muốn đăng xuất không?", SignOutListener, true);
    }

    public void SignOutListener(bool isOK)
    {
        if (isOK)
        {
            // Facebook logout runs only for Facebook logins; every other login type goes straight
            // to clearing data.
            if (Database.Instance.typeLogin == Database.LoginType.Facebook)
            {
                FacebookManager.Instance.FBlogout();
            }
            Database.Instance.ClearData();
            // Overwrites the locally saved login with empty strings before the same teardown that
            // Close performs.
            Database.Instance.SavelLocalUser("", "");
            RemoveListener();
            SFSDisconnect();
            UILayerController.Instance.GotoLogin();
        }
    }
    #endregion
    #region RESPONSE
    protected override void OnConnectionLostResponse(BaseEvent resData)
    {
        LPopup.OpenPopupDisconnect(CloseConnection);
    }

    protected override void OnJoinRoomResponse(BaseEvent resData)
    {
        // With the flag set, the reply is for a game room; without it, the reply is for the lobby
        // room, as after ReloadLobby.
        if (isJoinGameRoom)
        {
            if (resData.Params.Contains("room"))
            {
                roomGame = (Room)resData.Params["room"];
                // A game room without a roomDetails variable cannot be shown, so the join is
                // reported as failed and the later exit from the lobby opens no game.
                if (roomGame.ContainsVariable("roomDetails"))
                {
                    // Success does not open the game here; the game layer is opened by
                    // OnUserExitRoomResponse, using this roomDetail.
                    roomDetail = new ESRoomDetail((SFSObject)roomGame.GetVariable("roomDetails").GetSFSObjectValue());
                }
                else
                {
                    isJoinGameRoom = false;
                    UILayerController.Instance.HideLoading();

                    LPopup.OpenPopup("THÔNG BÁO", "Vào phòng chơi không thành công! Xin vui lòng thử lại!", true);
                }
            }
            else
            {
                UILayerController.Instance.HideLoading();
                LPopup.OpenPopup("THÔNG BÁO", "Vào phòng chơi không thành công! Xin vui lòng thử lại!", true);
            }
        }
        else
        {
            UILayerController.Instance.HideLoading();
            // A lobby join replaces roomLobby and starts the refresh and heartbeat loops again.
            roomLobby = (Room)resData.Params["room"];
            StartCoroutine(SendGetRoomList());
            StartCoroutine(SendHeartBeat());
        }
    }

    protected override void OnRoomFindResponse(BaseEvent resData)
    {
        esRoomList = new ESRoomList((List<Room>)resData.Params["rooms"]);

        // Keeps the first entry per room Id: rooms listed with Ids 5, 7, 5 become 5, 7 before
        // sorting.
        esRoomList.rooms = esRoomList.rooms.GroupBy(a => a.room.Id).Select(a => a.First()).ToList();
        esRoomList.SortListRoom();
        scroll.Load(esRoomList.rooms);
        if (isFastPlay)
        {
            isFastPlay = false;
            // A room qualifies when it has no password, is not locked, is not full, and its
            // minimum money is strictly below the user's coin; with 1000 coin, a room needing 1000
            // is excluded.
            List<ESRoom> candidates = esRoomList.rooms.FindAll(a => !a.esRoomDetail.hassPass && !a.esRoomDetail.isLock && a.room.UserCount < a.GetMaxPlayer() && a.esRoomDetail.GetMinMoney() < mUserData.coin).ToList();
            if (candidates != null && candidates.Count > 0)
            {
                // Unity's integer Random.Range excludes its upper bound, so the index runs from 0
                // to Count - 1.
                ESRoom chosen = candidates[UnityEngine.Random.Range(0, candidates.Count)];
                JoinRoom(chosen.room.Id, "");
            }
            else
            {
                UILayerController.Instance.HideLoading();
                LPopup.OpenPopup("THÔNG BÁO", "Không tìm được phòng thích hợp.", true);
            }
        }
    }

    protected override void OnInvitationReceived(BaseEvent resData)
    {
        if (resData.Params.Contains("invitation"))
        {
            // An invitation is dropped when invites are turned off locally, or while a fast play
            // or game join is pending, so it cannot compete with that join.
            if (Database.Instance.dLocal.dLocalModel.cantInvite || isFastPlay || isJoinGameRoom)
            {
                return;
            }

            if (!UILayerController.Instance.IsCurrentLayer(UILayerKey.LLobby))
            {
                return;
            }
            SFSInvitation invitation = (SFSInvitation)resData.Params["invitation"];

            LInviteLobby layerInvite = UILayerController.Instance.GetLayer<LInviteLobby>();

            // Only one invite popup is open at a time; further invitations are ignored while it is
            // shown.
            if (layerInvite == null)
            {
                InviteInLobby inviteInLobby = new InviteInLobby();
                inviteInLobby.SetInivite((SFSObject)invitation.Params);
                LInviteLobby popup = (LInviteLobby)UILayerController.Instance.ShowLayer(UILayerKey.LInviteLobby);
                popup.Init(this, inviteInLobby, invitation.SecondsForAnswer, roomLobby);
            }
        }
    }

    protected override void OnInvitationReplyError(BaseEvent resData)
    {
        OpenErrorPopup(resData, null);
    }

    protected override void OnRoomCreationErrorResponse(BaseEvent resData)
    {
        UILayerController.Instance.HideLoading();
        OpenErrorPopup(resData, null);
        // Clearing the flag sends any later join reply through the lobby branch again.
        if (isJoinGameRoom)
        {
            isJoinGameRoom = false;
        }
    }

    protected override void OnJoinRoomErrorResponse(BaseEvent resData)
    {
        UILayerController.Instance.HideLoading();
        OpenErrorPopup(resData, null);
        if (isJoinGameRoom)
        {
            isJoinGameRoom = false;
        }
    }

    protected override void OnUserVariablesUpdateEvent(BaseEvent resData)
    {
        if (!resData.Params.Contains("user"))
            return;
        SFSUser changedUser = (SFSUser)resData.Params["user"];
        UserPlayingInfo userInfo = new UserPlayingInfo(changedUser);
        // Only updates to the user's own variables are forwarded; Database then raises
        // OnUserUpdateEvent, which updates the gold label.
        if (changedUser.IsItMe)
        {
            Database.Instance.UpdateUserInfo(userInfo);
        }
    }

    protected override void OnUserExitRoomResponse(BaseEvent resData)
    {
        SFSUser user = (SFSUser)resData.Params["user"];

        // The user's own exit while a join is pending is what opens the game, with the roomGame
        // and roomDetail stored by the join reply or by SelectRoom.
        if (user.IsItMe && isJoinGameRoom)
        {
            isJoinGameRoom = false;
            RemoveListener();
            LoadLayerGame(roomGame);
        }
    }
    #endregion

    #region COROUTINE	
    IEnumerator SendGetRoomList() //30s gửi 1 lần
    {
        while (true)
        {
            // The first refresh runs at once; each refresh is skipped while another layer is on
            // top, but the 30-second wait still runs, so the loop never ends on its own.
            if (UILayerController.Instance.IsCurrentLayer(UILayerKey.LLobby))
            {
                ButtonRefressClickListener();
            }
            yield return new WaitForSeconds(30);
        }
    }
    #endregion


    #region FUNCTION
    public void OnUserUpdateEvent(UserPlayingInfo newInfo)
    {
        // Below 1,000,000 the full amount is shown; from 1,000,000 up it is abbreviated with
        // showRange 5, so 999,999 is shown in full and 1,000,000 is shortened.
        txtGold.text = newInfo.coin < 1000000 ? Common.ConvertStringMoney(newInfo.coin) : Common.ConvertSubMoneyString(newInfo.coin, showRange: 5);
    }

    /// <summary>
    /// Stores the user, room and game data, resets both flags, and binds the connection before
    /// AddListener and the coroutines, which depend on it.
    /// </summary>
    public void Init(MUserLogin mUser, Room room, SmartFox server)
    {
        XOAnalyticsManager.Instance.TrackLobbyGame(Database.Instance.currentGame);
        mUserData = mUser;
        roomLobby = room;
        lobbyFillter = Database.Instance.dLocal.GetLobbyFillter(Database.Instance.currentGame);
        gameClientData = Database.Instance.GetGameClientDataById(Database.Instance.currentGame);
        isJoinGameRoom = false;
        isFastPlay = false;
        SFSInit(server);
        imgAvt.sprite = Common.avatar;
        txtName.text = mUser.displayName;
        txtGold.text = mUser.coin < 1000000 ? Common.ConvertStringMoney(mUser.coin) : Common.ConvertSubMoneyString(mUser.coin, showRange: 5);
        txtID.text = "ID: " + mUser.uid;
        ShowKetSat();
        txtMailBt.text = mUser.new_mess.ToString();
        gMailBt.SetActive(mUser.new_mess > 0);

        if (Database.Instance.NotifyData() != null)
        {
            msgInfo.Init(Database.Instance.NotifyData().GetStringNotify());
        }

        gButtonCreateRoom.SetActive(gameClientData.haveCreateRoom);
        // For each feature the game lacks (dice, solo, hidden card), the stored filter field is
        // overwritten with 2 whatever the saved value was.
        if (!gameClientData.haveDice)
        {
            lobbyFillter.dice = 2;
        }
        if (!gameClientData.roomSolo)
        {
            lobbyFillter.solo = 2;
        }
        if (!gameClientData.haveHideCard)
        {
            lobbyFillter.hide = 2;
        }
        AddListener();
        StartCoroutine(SendGetRoomList());
        StartCoroutine(SendHeartBeat());

        // The two dice-style games clear an existing card pool; the other games create one from
        // the Resources prefab only if none exists yet.
        if (Database.Instance.IsCurrentGame(ESGameCode.XocDiaChuong) || Database.Instance.IsCurrentGame(ESGameCode.BauCuaCa))
        {
            if (CardPooling.Instance != null)
            {
                CardPooling.Instance.RemoveAll();
            }
        }
        else
        {
            if (CardPooling.Instance == null)
            {
                GameObject cardPooling = Instantiate(Resources.Load("Common/CardPooling", typeof(GameObject))) as GameObject;
                // The new pool is parented under this layer and reset to zero position and unit
                // scale before InitStart.
                CardPooling.Instance.gameObject.transform.SetParent(this.transform);
                cardPooling.transform.localPosition = Vector3.zero;
                cardPooling.transform.localScale = Vector3.one;
                CardPooling.Instance.InitStart();
            }
        }
        CheckNotificationMail(mUserData);
    }

    public void ShowKetSat()
    {
        double safeAmount = Database.Instance.UserInfo().safeAmout;
        txtKetSat.text = safeAmount < 1000000 ? Common.ConvertStringMoney(safeAmount) : Common.ConvertSubMoneyString(safeAmount, showRange: 5);
    }

    /// <summary>
    /// Rebinds listeners and joins the lobby room again; with isJoinGameRoom unset, the reply takes
    /// the lobby branch and restarts both coroutines.
    /// </summary>
    public void ReloadLobby(int otherRoom)
    {
        AddListener();
        SFSJoinRoomRequest(roomLobby.Id, otherRoom,string.Empty);
    }

    public void LoadLayerGame(Room roomGame)
    {
        XOAnalyticsManager.Instance.TrackPlayGame(Database.Instance.currentGame);
        // An open invite popup is closed first, so it cannot remain over the game layer.
        LInviteLobby layerInvite = UILayerController.Instance.GetLayer<LInviteLobby>();
        if(layerInvite != null)
        {
            layerInvite.Close();
        }
        // Picks the game layer by the current game code; a code that matches no case opens
        // nothing.
        switch (Database.Instance.currentGame)
        {
            case (int)ESGameCode.SamLoc:
                {
                    LGameSam game = (LGameSam)UILayerController.Instance.ShowLayer(UILayerKey.LGameSam);
                    game.Init(_sfs, roomGame, gameClientData, roomDetail);
                }
                break;
            case (int)ESGameCode.TienLenMienNam:
            case (int)ESGameCode.TienLen123:
                {
                    LGameTLMN game = (LGameTLMN)UILayerController.Instance.ShowLayer(UILayerKey.LGameTLMN);
                    game.Init(_sfs, roomGame, gameClientData, roomDetail);
                }
                break;
            case (int)ESGameCode.Binh:
                {
                    LGameMauBinh game = (LGameMauBinh)UILayerController.Instance.ShowLayer(UILayerKey.LGameMauBinh);
                    game.Init(_sfs, roomGame, gameClientData, roomDetail);
                }
                break;
            case (int)ESGameCode.XocDiaChuong:
                {

                    LGameXocDia game = (LGameXocDia)UILayerController.Instance.ShowLayer(UILayerKey.LGameXocDia);
                    game.Init(_sfs, roomGame, gameClientData, roomDetail);
                }
                break;
            case (int)ESGameCode.BauCuaCa:
                {

                    LGameBauCua game = (LGameBauCua)UILayerController.Instance.ShowLayer(UILayerKey.LGameBauCua);
                    game.Init(_sfs, roomGame, gameClientData, roomDetail);
                }
                break;
        }
    }

    /// <summary>
    /// Người chơi click vào phòng sẽ xử lý ở đây
    /// </summary>
    public void SelectRoom(UILLobby uiItem)
    {
        switch (Database.Instance.currentGame)
        {
            case (int)ESGameCode.SamLoc:
            case (int)ESGameCode.TienLenMienNam:
            case (int)ESGameCode.TienLen123:
            case (int)ESGameCode.Binh:
                {
                    // Card games check GetMinMoney with >=, so a user holding exactly the minimum
                    // may enter.
                    if (mUserData.coin >= uiItem.data.esRoomDetail.GetMinMoney())
                    {
                        if (uiItem.data.room.IsPasswordProtected || uiItem.data.esRoomDetail.hassPass)
                        {
                            // Password rooms open the entry layer with the room Id as text instead
                            // of joining, and the password is entered there.
                            LCreateLobby popup = (LCreateLobby)UILayerController.Instance.ShowLayer(UILayerKey.LCreateLobby);
                            popup.Init(false, uiItem.data.room.Id.ToString());
                        }
                        else
                        {
                            isJoinGameRoom = true;
                            UILayerController.Instance.ShowLoading();
                            SFSJoinRoomRequest(uiItem.data.room.Id, roomLobby.Id,string.Empty);
                        }
                    }
                    else
                    {
                        LPopup.OpenPopupKhongDuTienToJoinRoom(uiItem.data.esRoomDetail.GetMinMoney());
                    }
                }
                break;
            case (int)ESGameCode.XocDiaChuong:
            case (int)ESGameCode.BauCuaCa:
                {
                    // Dice-style games check minBet instead and take roomDetail from the list
                    // item; the join reply overwrites it if the room carries roomDetails.
                    if (mUserData.coin >= uiItem.data.esRoomDetail.minBet)
                    {
                        isJoinGameRoom = true;
                        roomDetail = uiItem.data.esRoomDetail;
                        UILayerController.Instance.ShowLoading();
                        XODebug.Log("uiItem.data.room.Id " + uiItem.data.room.Id);
                        XODebug.Log("roomLobby.Id " + roomLobby.Id);
                        SFSJoinRoomRequest(uiItem.data.room.Id, roomLobby.Id, string.Empty);
                    }
                    else
                    {
                        LPopup.OpenPopupKhongDuTienToJoinRoom(uiItem.data.esRoomDetail.minBet);
                    }
                }
                break;
        }
    }

    public void CreateAndJoinRoom(long bet, string pass, bool isSolo, bool isDice, bool isHiddenCard)
    {
        UILayerController.Instance.ShowLoading();
        string utc = Common.UnixTimeNow().ToString();
        string roomName = Common.GetRandomRoomName(isSolo);
        var roomGameType = gameClientData.extensionId;
        var roomGameName = gameClientData.extensionClassName;
        // prefix t4  - 4 ký tự cuối tài khoản - 4 ký tự cuối time UTC (giây)
        // t4_8605_8331
        string uid = Database.Instance.UserInfo().uid;
        // The name is the prefix, then the last four characters of the uid (all of it when
        // shorter, since Math.Max keeps the start at 0 or more), then an underscore and the last
        // four digits of the Unix seconds; with prefix "ab_" and uid "42", it begins "ab_42_".
        var gameName = $"{gameClientData.prefixGameName}{uid.Substring(Math.Max(0, uid.Length - 4))}_{utc.Substring(utc.Length - 4)}";


        SFSObject sfsObject = new SFSObject();
        sfsObject.PutUtfString("roomName", roomName);
        sfsObject.PutUtfString("roomPass", pass);
        sfsObject.PutUtfString("roomGameType", roomGameType);
        sfsObject.PutUtfString("gameType", roomGameType);
        sfsObject.PutUtfString("description", roomName);
        sfsObject.PutLong("roomBet", bet);
        sfsObject.PutBool("isDice", isDice);
        // The room is marked as having a password whenever pass is neither null nor empty.
        sfsObject.PutBool("hasPass", !string.IsNullOrEmpty(pass));
        sfsObject.PutBool("hiddenCard", isHiddenCard);
        sfsObject.PutBool("isSolo", isSolo);

        // The variable uses the same name, roomDetails, that OnJoinRoomResponse reads, so the join
        // that follows creation can parse these fields.
        SFSRoomVariable variable = new SFSRoomVariable("roomDetails", sfsObject);

        variable.IsPrivate = false;
        variable.IsPersistent = true;
        // Set before the request so the join reply for the created room takes the game-room
        // branch; a creation error clears it again.
        isJoinGameRoom = true;

        // The last argument is 2 for solo rooms and 4 for all others.
        SFSSendCreateGameRoomRequest(variable, gameName, gameClientData.groupId, roomGameType, roomGameName, pass, isSolo ? 2 : 4);
    }

    public void JoinRoom(int id, string pass)
    {
        // Shared by fast play and FindAndJoinRoom; it sets the flag and overlay just as SelectRoom
        // does.
        isJoinGameRoom = true;
        UILayerController.Instance.ShowLoading();
        SFSJoinRoomRequest(id, roomLobby.Id, pass);
    }

    public void FindAndJoinRoom(int id, string pass)
    {
        // Looks only in the client's RoomManager, so a room this client does not know about is
        // reported as not found.
        Room room = _sfs.RoomManager.GetRoomById(id);
        ESRoom eSRoom = room == null ? null : new ESRoom(room);
        // The checks run in order: missing room, locked room, then money below the minimum; only
        // then is the given password passed on unchecked.
        if (room == null)
        {
            LPopup.OpenPopup("THÔNG BÁO", "Không tìm được phòng " + id + ".", true);
        }
        else if (eSRoom.esRoomDetail.isLock)
        {
            LPopup.OpenPopup("THÔNG BÁO", "Phòng đang bị khóa. Bạn chỉ vào được phòng khi chủ phòng mời!", true);
        }
        else if (mUserData.coin < eSRoom.esRoomDetail.GetMinMoney())
        {
            LPopup.OpenPopupKhongDuTienToJoinRoom(eSRoom.esRoomDetail.GetMinMoney());
        }
        else
        {
            JoinRoom(id, pass);
        }
    }
    #endregion

    #region SUPPORT

    void CheckNotificationMail(MUserLogin mUser)
    {
        // Does nothing when mUser is null, as when ReloadLayer runs before Init.
        if (mUser != null)
        {
            txtMailBt.text = mUser.new_mess.ToString();
            gMailBt.SetActive(mUser.new_mess > 0);
        }
    }

    #endregion

}
