using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Match;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using Sfs2X.Requests.Game;
using Sfs2X.Util;
using UnityEngine;

/// <summary>
/// Base of every layer that talks to the game server. It owns the SmartFox connection (created here
/// or handed over from the previous layer), pumps its events on the main loop, routes them to the
/// virtual On* handlers while listeners are attached, and builds every request the layers send.
/// Game commands go to the extension of the room last joined; the heartbeat goes to the zone.
/// </summary>
public class UILayerSmartfox : UILayer
{
    /// <summary>
    /// Thời gian giữa hai lần gửi heartBeat (giây).
    /// </summary>
    private const float HEART_BEAT_TIME = 20f;

    /// <summary>
    /// Thời gian người được mời có để trả lời lời mời (giây).
    /// </summary>
    private const int INVITATION_TIME = 20;

    protected SmartFox _sfs;

    /// <summary>
    /// The connection the handlers are attached to, so they are attached once and removed from the
    /// same connection even after _sfs was replaced.
    /// </summary>
    private SmartFox listenedSfs;

    #region CONNECTION
    protected virtual void Update()
    {
        // Events queue on the connection's thread and are handed out here, on the main loop.
        if (_sfs != null)
        {
            _sfs.ProcessEvents();
        }
    }

    public void SFSCreateServer()
    {
        _sfs = new SmartFox();
        _sfs.ThreadSafeMode = true;
    }

    /// <summary>
    /// Connects to the server; the subclass's OnConnectionResponse sends the login.
    /// </summary>
    public void SFSInit(string host, int port, string zone)
    {
        if (_sfs == null)
        {
            SFSCreateServer();
        }

        ConfigData config = new ConfigData();
        config.Host = host;
        config.Port = port;
        config.Zone = zone;
        _sfs.Connect(config);
    }

    /// <summary>
    /// Takes over a connection opened by another layer (main game -> lobby -> table).
    /// </summary>
    public void SFSInit(SmartFox server)
    {
        _sfs = server;
    }

    public void SFSDisconnect()
    {
        if (_sfs != null && _sfs.IsConnected)
        {
            _sfs.Disconnect();
        }
    }

    protected virtual void AddListener()
    {
        if (_sfs == null || listenedSfs == _sfs)
        {
            return;
        }
        RemoveHandlers();
        listenedSfs = _sfs;

        ForEachHandler(_sfs.AddEventListener);
    }

    protected virtual void RemoveListener()
    {
        RemoveHandlers();
    }

    private void RemoveHandlers()
    {
        if (listenedSfs == null)
        {
            return;
        }
        SmartFox sfs = listenedSfs;
        listenedSfs = null;

        ForEachHandler(sfs.RemoveEventListener);
    }

    /// <summary>
    /// The events a layer listens to, each with its handler: attached and removed as one list.
    /// </summary>
    private void ForEachHandler(Action<string, EventListenerDelegate> listen)
    {
        listen(SFSEvent.CONNECTION, OnConnectionResponse);
        listen(SFSEvent.CONNECTION_LOST, OnConnectionLostResponse);
        listen(SFSEvent.LOGIN, OnLoginResponse);
        listen(SFSEvent.LOGIN_ERROR, OnLoginErrorResponse);
        listen(SFSEvent.ROOM_JOIN, OnJoinRoomResponse);
        listen(SFSEvent.ROOM_JOIN_ERROR, OnJoinRoomErrorResponse);
        listen(SFSEvent.ROOM_FIND_RESULT, OnRoomFindResponse);
        listen(SFSEvent.USER_FIND_RESULT, OnUserFindResult);
        listen(SFSEvent.USER_ENTER_ROOM, OnUserEnterRoomResponse);
        listen(SFSEvent.USER_EXIT_ROOM, OnUserExitRoomResponse);
        listen(SFSEvent.USER_VARIABLES_UPDATE, OnUserVariablesUpdateEvent);
        listen(SFSEvent.ROOM_VARIABLES_UPDATE, OnRoomVariablesUpdateEvent);
        listen(SFSEvent.PUBLIC_MESSAGE, OnPublicMessageEvent);
        listen(SFSEvent.PRIVATE_MESSAGE, OnPrivateMessageEvent);
        listen(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
        listen(SFSEvent.INVITATION, OnInvitationReceived);
        listen(SFSEvent.INVITATION_REPLY_ERROR, OnInvitationReplyError);
        listen(SFSEvent.ROOM_CREATION_ERROR, OnRoomCreationErrorResponse);
    }

    /// <summary>
    /// Runs until the layer stops its coroutines; a lost connection just skips the send.
    /// </summary>
    protected IEnumerator SendHeartBeat()
    {
        while (true)
        {
            yield return new WaitForSeconds(HEART_BEAT_TIME);
            if (_sfs != null && _sfs.IsConnected)
            {
                _sfs.Send(new ExtensionRequest(ESConsts.HEART_BEAT, new SFSObject()));
            }
        }
    }

    /// <summary>
    /// Shows the server's error text (errorMessage of LOGIN_ERROR, ROOM_JOIN_ERROR, ...).
    /// </summary>
    protected void OpenErrorPopup(BaseEvent evt, Action<bool> callback = null)
    {
        string message = "Có lỗi xảy ra! Xin vui lòng thử lại!";
        if (evt != null && evt.Params != null && evt.Params.Contains(ESConsts.ERROR_MESSAGE))
        {
            message = (string)evt.Params[ESConsts.ERROR_MESSAGE];
        }

        if (callback == null)
        {
            LPopup.OpenPopup("THÔNG BÁO", message, true);
        }
        else
        {
            LPopup.OpenPopup("THÔNG BÁO", message, callback);
        }
    }
    #endregion

    #region REQUEST
    protected void SFSSendLoginRequest(string userName, string password, string zone)
    {
        _sfs.Send(new LoginRequest(userName, password, zone));
    }

    protected void SFSJoinRoomRequest(int roomId, int roomIdToLeave, string pass)
    {
        _sfs.Send(new JoinRoomRequest(roomId, pass, roomIdToLeave));
    }

    protected void SFSSendLeaveRoomRequest(Room room)
    {
        _sfs.Send(new LeaveRoomRequest(room));
    }

    /// <summary>
    /// Finds the game rooms of a group. Each filter field is 0 (must be on), 1 (must be off) or 2
    /// (any); roomBet 0 means any bet. The fields of roomDetails are matched with dot syntax.
    /// </summary>
    protected void SFSFindGameRequest(string groupId, DLobbyFillter fillter)
    {
        MatchExpression expr = new MatchExpression(RoomProperties.IS_GAME, BoolMatch.EQUALS, true);
        if (fillter != null)
        {
            if (fillter.roomBet > 0)
            {
                expr = expr.And("roomDetails.roomBet", NumberMatch.EQUALS, fillter.roomBet);
            }
            expr = AndFillter(expr, RoomProperties.HAS_FREE_PLAYER_SLOTS, fillter.full, false);
            expr = AndFillter(expr, "roomDetails.isSolo", fillter.solo, true);
            expr = AndFillter(expr, "roomDetails.hiddenCard", fillter.hide, true);
            expr = AndFillter(expr, "roomDetails.isDice", fillter.dice, true);
            expr = AndFillter(expr, "roomDetails.hasPass", fillter.pass, true);
            expr = AndFillter(expr, "roomDetails.isLock", fillter.roomLock, true);
        }
        _sfs.Send(new FindRoomsRequest(expr, groupId));
    }

    private MatchExpression AndFillter(MatchExpression expr, string varName, int value, bool valueWhenOn)
    {
        if (value == 2)
        {
            return expr;
        }
        return expr.And(varName, BoolMatch.EQUALS, value == 0 ? valueWhenOn : !valueWhenOn);
    }

    protected void SFSFindGameRequestByGroupId(string groupId)
    {
        _sfs.Send(new FindRoomsRequest(new MatchExpression(RoomProperties.IS_GAME, BoolMatch.EQUALS, true), groupId));
    }

    /// <summary>
    /// Creates a game room with its roomDetails variable and joins it, leaving the Lobby.
    /// </summary>
    protected void SFSSendCreateGameRoomRequest(SFSRoomVariable roomDetails, string name, string groupId, string extensionId, string extensionClass, string pass, int maxUsers)
    {
        RoomSettings settings = new RoomSettings(name);
        settings.GroupId = groupId;
        settings.Password = pass;
        settings.IsGame = true;
        settings.MaxUsers = (short)maxUsers;
        settings.Variables = new List<RoomVariable> { roomDetails };
        settings.Extension = new RoomExtension(extensionId, extensionClass);
        _sfs.Send(new CreateRoomRequest(settings, true, _sfs.RoomManager.GetRoomByName("Lobby")));
    }

    /// <summary>
    /// Finds the users of the lobby that can afford the table (userInfo.coin, a numeric string, at
    /// least minMoney), other than the player.
    /// </summary>
    protected void SFSSendFindUsersRequest(Room lobby, double minMoney)
    {
        MatchExpression expr = new MatchExpression(UserProperties.NAME, StringMatch.NOT_EQUALS, _sfs.MySelf.Name)
            .And("userInfo.coin", NumberMatch.GREATER_THAN_OR_EQUAL_TO, minMoney);
        _sfs.Send(new FindUsersRequest(expr, lobby, 50));
    }

    public void SFSSendInviteUserToPlayRequest(List<User> invitees, string message, UserPlayingInfo inviter, ESRoomDetail roomDetail)
    {
        if (invitees == null || invitees.Count == 0)
        {
            return;
        }

        SFSObject data = new SFSObject();
        data.PutUtfString(ESConsts.AVATAR, inviter.avatar);
        data.PutUtfString(ESConsts.USER_NAME, inviter.userName);
        data.PutUtfString(ESConsts.DISPLAY_NAME, inviter.displayName);
        data.PutUtfString(ESConsts.ROOM_BET, roomDetail.roomBet.ToString());
        data.PutInt(ESConsts.ROOM_ID, _sfs.LastJoinedRoom.Id);
        data.PutUtfString(ESConsts.ROOM_NAME, roomDetail.roomName);
        data.PutUtfString(ESConsts.MESSAGE, message);
        data.PutUtfString(ESConsts.ROOM_PASS, roomDetail.roomPass);
        data.PutUtfString(ESConsts.GAME_TYPE, roomDetail.GetRule());
        data.PutInt(ESConsts.MIN_MONEY_JOIN, roomDetail.GetMinMoney());

        _sfs.Send(new InviteUsersRequest(invitees.Cast<object>().ToList(), INVITATION_TIME, data));
    }

    /// <summary>
    /// Sends a command to the extension of the room the player sits in.
    /// </summary>
    protected void SFSSendRoomExtensionRequest(string cmd, ISFSObject data = null)
    {
        _sfs.Send(new ExtensionRequest(cmd, data ?? new SFSObject(), _sfs.LastJoinedRoom));
    }

    public void SFSSendKickUserRequest(string userName)
    {
        SFSObject data = new SFSObject();
        data.PutUtfString(ESConsts.USER_NAME, userName);
        SFSSendRoomExtensionRequest(ESConsts.KICK_USER, data);
    }

    protected void SFSSendLockRoomRequest(bool isLock)
    {
        SFSSendRoomExtensionRequest(isLock ? ESConsts.LOCK_GAME_ROOM : ESConsts.UN_LOCK_GAME_ROOM);
    }

    protected void SFSSendGetPlayingInfoRequest(string userName)
    {
        SFSObject data = new SFSObject();
        data.PutUtfString(ESConsts.USER_NAME, userName);
        SFSSendRoomExtensionRequest(ESConsts.GET_PLAYING_INFO, data);
    }

    protected void SFSSendIAmReadyRequest(bool isReady)
    {
        SFSObject data = new SFSObject();
        data.PutBool(ESConsts.READY, isReady);
        SFSSendRoomExtensionRequest(ESConsts.READY, data);
    }

    protected void SFSSendStartGameRequest(Room room)
    {
        _sfs.Send(new ExtensionRequest(ESConsts.START_GAME, new SFSObject(), room));
    }

    protected void SFSSendMauBinhSortFinishRequest(string userName, bool isSort, int[] cards)
    {
        SFSObject data = new SFSObject();
        data.PutUtfString(ESConsts.USER_NAME, userName);
        data.PutBool(ESConsts.IS_SORT, isSort);
        data.PutIntArray(ESConsts.CARDS, cards);
        SFSSendRoomExtensionRequest(ESConsts.SORT_FINISH, data);
    }

    protected void SFSSendDiscardRequest(List<int> cards, string userName, string displayName)
    {
        SFSObject data = new SFSObject();
        data.PutUtfString(ESConsts.USER_NAME, userName);
        data.PutUtfString(ESConsts.DISPLAY_NAME, displayName);
        data.PutIntArray(ESConsts.CARD_VALUES, cards.ToArray());
        SFSSendRoomExtensionRequest(ESConsts.DISCARD, data);
    }

    protected void SFSSendDiscardRequest(int card, string userName, string displayName)
    {
        SFSSendDiscardRequest(new List<int> { card }, userName, displayName);
    }

    protected void SFSSendNextTurnRequest()
    {
        SFSSendRoomExtensionRequest(ESConsts.NEXT_TURN);
    }

    /// <summary>
    /// sam 1 báo sâm, 0 hủy sâm.
    /// </summary>
    protected void SFSSendBaoSamRequest(int sam)
    {
        SFSObject data = new SFSObject();
        data.PutInt(ESConsts.IS_SAM, sam);
        SFSSendRoomExtensionRequest(ESConsts.SAM, data);
    }

    protected void SFSSendXocDiaBetRequest(string userName, int betValue, int betType)
    {
        SFSObject data = new SFSObject();
        data.PutUtfString(ESConsts.USER_NAME, userName);
        data.PutInt(ESConsts.BET_VALUE, betValue);
        data.PutInt(ESConsts.BET_TYPE, betType);
        SFSSendRoomExtensionRequest(ESConsts.BET, data);
    }

    protected void SFSSendXocDiaRefundRequest(string userName, int gate)
    {
        SFSObject data = new SFSObject();
        data.PutUtfString(ESConsts.USER_NAME, userName);
        data.PutInt(ESConsts.GATE, gate);
        SFSSendRoomExtensionRequest(ESConsts.REFUND, data);
    }

    /// <summary>
    /// One spin: bet per line and the chosen lines (1-based).
    /// </summary>
    protected void SFSSendSlotBetRequest(int betPerLine, List<int> lines)
    {
        SFSObject data = new SFSObject();
        data.PutInt(ESConsts.MONEY, betPerLine);
        data.PutIntArray(ESConsts.LINE, lines.ToArray());
        SFSSendRoomExtensionRequest(ESConsts.SPRIN, data);
    }

    /// <summary>
    /// A spin whose result the server picks by the test code sudo.
    /// </summary>
    protected void SFSSendSlotBetTestRequest(int betPerLine, List<int> lines, int sudo)
    {
        SFSObject data = new SFSObject();
        data.PutInt(ESConsts.MONEY, betPerLine);
        data.PutIntArray(ESConsts.LINE, lines.ToArray());
        data.PutInt("sudo", sudo);
        SFSSendRoomExtensionRequest(ESConsts.SPRIN, data);
    }

    /// <summary>
    /// action is "digging" (one pick) or "diggingMulti" (all picks at once).
    /// </summary>
    protected void SFSSendSlotDiggActionRequest(string action)
    {
        SFSSendRoomExtensionRequest(action);
    }

    /// <summary>
    /// Chat goes out as a public message of the room; the room receives it as command "chat".
    /// </summary>
    public void SFSSendChatInGameRequest(string content, string userName, string displayName)
    {
        SFSObject data = new SFSObject();
        data.PutUtfString(ESConsts.COMMAND, ESConsts.CHAT);
        data.PutUtfString(ESConsts.USER_NAME, userName);
        data.PutUtfString(ESConsts.DISPLAY_NAME, displayName);
        data.PutUtfString(ESConsts.CONTENT, content);
        _sfs.Send(new PublicMessageRequest(content, data, _sfs.LastJoinedRoom));
    }
    #endregion

    #region RESPONSE
    protected virtual void OnConnectionResponse(BaseEvent resData) { }

    protected virtual void OnConnectionLostResponse(BaseEvent resData) { }

    protected virtual void OnLoginResponse(BaseEvent resData) { }

    protected virtual void OnLoginErrorResponse(BaseEvent resData) { }

    protected virtual void OnJoinRoomResponse(BaseEvent resData) { }

    protected virtual void OnJoinRoomErrorResponse(BaseEvent resData) { }

    protected virtual void OnRoomFindResponse(BaseEvent resData) { }

    protected virtual void OnUserFindResult(BaseEvent resData) { }

    protected virtual void OnUserEnterRoomResponse(BaseEvent resData) { }

    protected virtual void OnUserExitRoomResponse(BaseEvent resData) { }

    protected virtual void OnUserVariablesUpdateEvent(BaseEvent resData) { }

    protected virtual void OnRoomVariablesUpdateEvent(BaseEvent resData) { }

    protected virtual void OnPublicMessageEvent(BaseEvent resData) { }

    protected virtual void OnPrivateMessageEvent(BaseEvent resData) { }

    protected virtual void OnExtensionResponse(BaseEvent resData) { }

    protected virtual void OnInvitationReceived(BaseEvent resData) { }

    protected virtual void OnInvitationReplyError(BaseEvent resData) { }

    protected virtual void OnRoomCreationErrorResponse(BaseEvent resData) { }
    #endregion
}
