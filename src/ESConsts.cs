/// <summary>
/// Holds string keys and identifiers used with the server's SFSObject payloads as compile-time
/// constants. Many values equal keys that the parsing classes read, such as "playerResult",
/// "compareList" and "cards". Those classes write the literal text rather than referring to these
/// fields, so editing a value here does not change what they parse. Because the fields are const,
/// each value is copied into referring code when that code compiles, so separately built code must
/// be rebuilt to pick up a change.
/// </summary>
public class ESConsts
{
	/// <summary>
	/// Equal to ESGameConsts.COMMAND and ESGameConsts.LOBBY_CONST, which hold the same text in
	/// assignable static fields.
	/// </summary>
	public const string COMMAND = "command";

	/// <summary>
	/// ESSpecialBinhResult reads the user under "name" and "display", where the other result types
	/// read "userName" and "displayName".
	/// </summary>
	public const string NAME = "name";

	/// <summary>
	/// Read as a UTF string by PlayerObject, ESPlayerBinhResult, ESPlayerCompareResult,
	/// ESWhiteWinBinhResult and ESBinhGameOverSpecial.
	/// </summary>
	public const string USER_NAME = "userName";

	public const string DISPLAY = "display";

	public const string DISPLAY_NAME = "displayName";

	public const string DEVICE = "device";

	public const string PID = "pId";

	public const string ROOM_NAME = "roomName";

	public const string ROOM_ID = "roomId";

	/// <summary>
	/// The same key carries a UTF string in PlayerObject but an int array in ESWhiteWinBinhResult,
	/// so its type depends on the payload it comes in.
	/// </summary>
	public const string DESCRIPTION = "description";

	public const string ROOM_BET = "roomBet";

	public const string HIDDEN_CARD = "hiddenCard";

	public const string HAS_PASS = "hasPass";

	public const string ROOM_PASS = "roomPass";

	public const string MIN_MONEY_JOIN = "minMoneyJoin";

	public const string LIST_DAU_GIAI = "listDauGiai";

	public const string START_TIME = "startTime";

	public const string END_TIME = "endTime";

	public const string IS_PERSIS = "isPersis";

	public const string IS_DICE = "isDice";

	public const string JACK_POT = "jackPot";

	public const string IS_SOLO = "isSolo";

	public const string GAME_STATE = "gameState";

	public const string GAME_INFO = "gameInfo";

	public const string GAME_RESULT = "gameResult";

	public const string WINNER_INDEX = "winnerIndex";

	public const string ROOM_MASTER = "roomMaster";

	public const string ROOM_MASTER_INFO = "roomMasterInfo";

	public const string CURRENT_TURN = "currentTurn";

	public const string CURRENT_CARD_GROUP = "currentCardGroup";

	public const string NUM_CARD = "numCard";

	public const string IS_VIEWER = "isViewer";

	public const string IS_CURRENT_WINNER = "isCurrentWinner";

	public const string POSITION = "position";

	public const string TURN_OFF = "turnOff";

	public const string ROOM_GAME_TYPE = "roomGameType";

	public const string GAME_TYPE = "gameType";

	public const string ROOM_ZONE_NAME = "roomZoneName";

	public const string ZONE_NAME = "zoneName";

	public const string READY = "ready";

	/// <summary>
	/// ESGameOver and ESWhiteWin both read this array and turn each element into a PlayerObject.
	/// </summary>
	public const string PLAYER_LIST = "playerList";

	public const string AVATAR = "avatar";

	/// <summary>
	/// Money under this key is read as a UTF string, not a number, by PlayerObject,
	/// ESPlayerBinhResult, ESSpecialBinhResult and ESWhiteWinBinhResult.
	/// </summary>
	public const string MONEY = "money";

	public const string LINE = "line";

	public const string CASH = "cash";

	public const string SEX = "sex";

	public const string POINT = "point";

	public const string VIP_POINT = "vipPoint";

	public const string VIP_INDEX = "vipIndex";

	public const string USER_LIST = "userList";

	public const string USER_INFO = "userInfo";

	/// <summary>
	/// Holds the same text as USER_I_D_DISCARD, so the two names give an identical key.
	/// </summary>
	public const string USER_ID_DISCARD = "userIDDiscard";

	public const string CARD_VALUES = "cardValues";

	/// <summary>
	/// ESGameOver reads "winners" as a UTF string array and "winner" as a single string, and treats
	/// both as optional.
	/// </summary>
	public const string WINNERS = "winners";

	public const string WINNER = "winner";

	/// <summary>
	/// Read as an int array by PlayerObject and ESWhiteWin. ESWhiteWin sorts it ascending, while
	/// PlayerObject keeps the order received.
	/// </summary>
	public const string CARDS = "cards";

	public const string IS_SORT = "isSort";

	public const string IS_BOT = "isBot";

	public const string IS_QUIT = "isQuit";

	public const string WHITE_WIN_TYPE = "whiteWinType";

	public const string WIN_TYPE = "winType";

	public const string MESSAGE = "message";

	public const string MAX_PLAYERS = "maxPlayers";

	public const string IS_SAM = "isSam";

	public const string LEVEL = "level";

	public const string CHAT = "chat";

	public const string GET_INFO_CHART = "getInfoChart";

	public const string GET_INFO_CHAT = "getInfoChat";

	public const string GET_INFO_WIN_LIST = "getInfoWinList";

	public const string INFO_WIN_LIST = "infoWinList";

	public const string VAN_ID = "vanId";

	public const string LOCK_STATE = "lockState";

	public const string LOCK_ROOM = "lockRoom";

	public const string LOCK_GAME_ROOM = "lockGameRoom";

	public const string UN_LOCK_ROOM = "unLockRoom";

	/// <summary>
	/// The value has a lowercase l ("unlock"), while UN_LOCK_ROOM uses "unLock". Keys match by
	/// exact case, so the casing must be kept as written.
	/// </summary>
	public const string UN_LOCK_GAME_ROOM = "unlockGameRoom";

	public const string TIME_OUT = "timeOut";

	public const string TIME = "time";

	public const string ROOM_MASTER_KICK = "roomMasterKick";

	/// <summary>
	/// NOT_ENOUGHT_MONEY and NOT_ENOUGH_MONEY are different strings, not aliases of one key.
	/// </summary>
	public const string NOT_ENOUGHT_MONEY = "notEnoughtMoney";

	public const string NOT_ENOUGH_MONEY = "notEnoughMoney";

	public const string CONTENT = "content";

	public const string PLUS_NAME = "plusName";

	public const string SUB_NAME = "subName";

	public const string PLUS_MONEY = "plusMoney";

	public const string SUB_MONEY = "subMoney";

	public const string ERROR_MESSAGE = "errorMessage";

	public const string ERROR = "error";

	public const string SUCCESS = "success";

	public const string DICING = "dicing";

	public const string PLAYER_CARDS = "playerCards";

	/// <summary>
	/// The "result" array is read by ESBinhGameOver, ESBinhGameOverSpecial and
	/// ESBinhGameOverWhiteWin, and each turns its elements into a different entry type.
	/// </summary>
	public const string RESULT = "result";

	public const string MULTIPLE = "multiple";

	public const string ROOM_INFO = "roomInfo";

	public const string ROOM_CAP = "roomCap";

	public const string MIN_BET = "minBet";

	public const string MAX_BET = "maxBet";

	public const string LIST_BET = "listBet";

	public const string PLAYER_IN = "playerIn";

	/// <summary>
	/// ESBCPlayerResult reads this from inside the nested "betInfo" object, not from the result
	/// entry itself.
	/// </summary>
	public const string PLAYER_NAME = "playerName";

	public const string PLAYER_RESULT = "playerResult";

	public const string CHIP_TYPE = "chipType";

	/// <summary>
	/// Sent as a UTF string, which PlayerObject converts with int.Parse.
	/// </summary>
	public const string RESULT_POSITION = "resultPosition";

	public const string REASON = "reason";

	/// <summary>
	/// Read as a bool by both ESPlayerBinhResult and ESWhiteWinBinhResult.
	/// </summary>
	public const string IS_BINH_LUNG = "isBinhLung";

	public const string RANK_CHI_1 = "rankChi1";

	public const string RANK_CHI_2 = "rankChi2";

	public const string RANK_CHI_3 = "rankChi3";

	/// <summary>
	/// The three card arrays back ESPlayerBinhResult.GetChiCard, which maps flat indices 0–4, 5–9
	/// and 10 onward onto them in order.
	/// </summary>
	public const string CARDS_CHI_1 = "cardsChi1";

	public const string CARDS_CHI_2 = "cardsChi2";

	public const string CARDS_CHI_3 = "cardsChi3";

	public const string NUMBER_SAP = "numberSap";

	/// <summary>
	/// bonusMoney travels as a UTF string, while bonusChi is an int.
	/// </summary>
	public const string BONUS_MONEY = "bonusMoney";

	public const string BONUS_CHI = "bonusChi";

	/// <summary>
	/// Each compareList element carries "userName" and a "compareArrays" int array, which
	/// ESPlayerCompareResult.GetTotalChi sums.
	/// </summary>
	public const string COMPARE_LIST = "compareList";

	public const string COMPARE_ARRAYS = "compareArrays";

	/// <summary>
	/// ESSpecialBinhResult reads totalChi as a UTF string, whereas ESPlayerBinhResult computes its
	/// total from compareList and bonusChi.
	/// </summary>
	public const string TOTAL_CHI = "totalChi";

	public const string GROUP_RANK = "groupRank";

	public const string IS_ROOM_MASTER = "isRoomMaster";

	public const string IS_FIRST = "isFirst";

	public const string UPDATE_RE_FUN_MONEY = "updateReFunMoney";

	/// <summary>
	/// The word order of the value ("getRoomList") differs from the constant's name.
	/// </summary>
	public const string GET_LIST_ROOM = "getRoomList";

	public const string GET_PLAYING_INFO = "getPlayingInfo";

	public const string JOIN_GAME_ACCESS_DENIED = "joinGameAccessDenied";

	public const string USER_DID_ENTER = "userDidEnter";

	public const string DID_ENTER = "didEnter";

	public const string WAIT = "wait";

	public const string JOIN_ROOM = "joinRoomEvent";

	public const string LEAVE_ROOM = "leaveRoomEvent";

	public const string ZONE_UPDATE = "zoneUpdateEvent";

	public const string USER_UPDATE_EVENT = "userUpdateEvent";

	public const string GET_LOBBY_INFOR = "getLobbyInfor";

	public const string LOBBY_INFO = "lobbyInfo";

	public const string HEART_BEAT = "heartBeat";

	public const string DEAL_CARD = "dealCard";

	public const string START_GAME = "startGame";

	public const string GAME_OVER = "gameOver";

	public const string UPDATE_MONEY_GAME_OVER = "updateMoneyGameOver";

	public const string GET_INFO_BET = "getInfoBet";

	public const string GET_INFO_GAME = "getInfoGame";

	public const string SAM = "sam";

	public const string END_ROUND = "endRound";

	public const string UPDATE_CURRENT_TURN = "updateCurrentTurn";

	public const string DISCARD = "discard";

	public const string NEXT_TURN = "nextTurn";

	public const string WHITE_WIN = "whiteWin";

	public const string KICK_USER = "kickUser";

	public const string INVITE = "invite";

	public const string PUBLIC_CHAT = "publicChat";

	public const string SORT_FINISH = "sortFinish";

	public const string USER_I_D_DISCARD = "userIDDiscard";

	public const string DISPLAY_NAME_DISCARD = "displayNameDiscard";

	public const string UPDATE_ROOM_MASTER = "updateRoomMaster";

	public const string USER_EVICTED_EVENT = "userEvictedFromRoomEvent";

	public const string UPDATE_MONEY = "updateMoney";

	public const string COINS_THROWING_STATE = "coinsThrowingState";

	public const string COIN = "coin";

	public const string BETTING_STATE = "bettingState";

	public const string BETTING = "betting";

	public const string UN_BET_SUCCESS = "unBetSuccess";

	public const string BET = "bet";

	/// <summary>
	/// ESBCPlayerResult uses "betInfo" at two levels: as the nested object of a result entry and as
	/// the array of bets inside that object. INFO_BET ("infoBet") is a separate key.
	/// </summary>
	public const string BET_INFO = "betInfo";

	public const string INFO_BET = "infoBet";

	public const string BET_VALUE = "betValue";

	public const string BET_TYPE = "betType";

	/// <summary>
	/// Each bet's "totalAdd" is an int, and only values above zero add to
	/// ESBCPlayerResult.moneyAdd.
	/// </summary>
	public const string TOTAL_ADD = "totalAdd";

	public const string TOTAL_BET = "totalBet";

	public const string TOTAL_PLAYER = "totalPlayer";

	public const string REQUEST_ROOM_MASTER = "requestRoomMaster";

	public const string INFO_CHAT = "infoChat";

	public const string INFO_CHART = "infoChart";

	public const string CODE = "code";

	public const string IS_GIAI_DAU = "isGiaiDau";

	public const string UNBET = "unbet";

	public const string GATE_REFUND = "gateRefund";

	public const string GATE_INFO = "gateInfo";

	public const string GATE = "gate";

	/// <summary>
	/// REFUND and REFUN are different strings, not aliases.
	/// </summary>
	public const string REFUND = "refund";

	public const string REFUN = "refun";

	public const string REFUND_STATE = "refundState";

	public const string RESULTS_STATE = "resultsState";

	public const string LEAVE_SECOND = "leaveSecond";

	public const string BANKER = "banker";

	public const string RED_NUMBER = "redNumber";

	public const string WHITE_NUMBER = "whiteNumber";

	public const string WAITING = "waiting";

	public const string PLAYING = "playing";

	/// <summary>
	/// ESBCPlayerResult does not read a "moneyAdd" key; it builds its moneyAdd field by summing
	/// positive "totalAdd" values.
	/// </summary>
	public const string MONEY_ADD = "moneyAdd";

	public const string RESULT_INDEX = "resultIndex";

	public const string STORE_GAME_RESULT = "storeGameResult";

	public const string UPDATE_GAME_STATE = "updateGameState";

	public const string UPDATE_GAME_INFO = "updateGameInfo";

	public const string UPDATE_STORE_GAME_RESULT = "updateStoreGameResult";

	public const string GAME_OVER_SPECIAL = "gameOverSpecial";

	public const string SPRIN = "sprin";

	public const string FREE_TURN = "freeTurn";

	public const string DIGG_TURN = "diggTurn";

	public const string LAST_BET = "lastBet";

	public const string SPINNING = "spinning";

	public const string DIGGING = "digging";

	public const string DIGGING_OVER = "diggingOver";

	public const string DIGGING_MULTI = "diggingMulti";

	public const string DIGGING_BEAN = "diggingBean";

	public const string VALUE = "value";

	public const string ROOM_VARIABLE_UPDATE = "roomVariableUpdate";
}
