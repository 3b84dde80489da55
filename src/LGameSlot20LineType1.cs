/*
 * Runs one slot-machine game screen. It connects to a SmartFox server, logs into a zone, joins a
 * lobby room and then the first game room found for a group, and drives spins, bonus digging, free
 * spins and chat from the server's extension responses. Spin results arrive in "gameOver" and are
 * queued in resultCaches. UpdateGame takes one result at a time, either when gameState is
 * "waiting" or when a finished spin asks for the next, and the WaitMachineFinish coroutine
 * animates it and shows the win, jackpot and bonus popups. serverState, set by each response,
 * tells UpdateGame what to do once the queue is empty. Demo play skips the server and feeds the
 * same handlers with SFSObjects built locally from a config asset, while balance changes held in
 * cacheUserInfo reach the screen through UpdateMyMoney at set points.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The connection plumbing and the event callbacks overridden below come from UILayerSmartfox; the
/// layer lifecycle methods open and close the connection around them.
/// </summary>
public class LGameSlot20LineType1 : UILayerSmartfox
{
	#region properties

	[Header("--------------------------------------------------")]
	[Space(40)]
	[Header("CONFIG")]
	public string _BundleName;
	/// <summary>
	/// Room group searched after the lobby join; the first room returned becomes the game room.
	/// </summary>
	public string _GroupId;
	/// <summary>
	/// Joined to the grid of the first game data entry to form the zone name used for init and
	/// login.
	/// </summary>
	public string _ZonePrefix;
	public string _BonusName;
	public string _GameName;
	/// <summary>
	/// Seconds to wait after a spin with no pay lines, including a losing free spin that isn't the
	/// last, before asking UpdateGame for the next result.
	/// </summary>
	public float _TimeWait0Line;
	/// <summary>
	/// Seconds to wait after a winning spin that brings no bonus before asking UpdateGame for the
	/// next result.
	/// </summary>
	public float _TimeWaitNextSpin;
	/// <summary>
	/// Speed given to the slot machine while slotConfig.isSieuToc is on; otherwise the speed is 1.
	/// </summary>
	public float _MachineSpeedSieuToc;
	[Space(10)]
	public AudioClip _SoundStart;
	public AudioClip _SoundShowPopup;
	public AudioClip _SoundSpin;
	public AudioClip _SoundNormalWin;
	public AudioClip _SoundBonus;
	[Space(20)]
	[Header("PROPERTIES")]
	public XOSlotMachine slotMachine;
	[Space(10)]
	public AudioSource audioBackground;
	[Space(10)]
	public XOButton btBet;
	public XOButton btLine;
	public XOButton btBetBack;
	public XOButton btBetNext;
	public XOButton btAutoSpin;
	public XOButton btSpin;
	public XOButton btPlay;
	public XOButton btChat;
	public XOButton btHistory;
	public XOButton btRank;
	public XOButton btSieuToc;
	[Space(10)]
	public XOTextValueChange xoTxtHu;
	public XOTextValueChange xoTxtMoney;
	public XOTextValueChange xoTxtWin;
	public XOTextValueChange xoTxtBet;
	public XOTextValueChange xoTxtTotalBet;
	[Space(10)]
	public Text txtDemoPlay;
	public Text txtLinePicked;
	public Text txtFreeSpin;
	public Text txtWinMoney;
	public Text txtNotify;
	public Text txtButtonAuto;
	[Space(10)]
	public Outline outlineTxtLinePicked;
	[Space(10)]
	public InputField inputChat;
	public Text txtChatContent;
	public GameObject gChatGroup;
	[Space(10)]
	public Image imgPlay;
	public Image imgAuto;
	public Image imgSound;
	[Space(10)]
	public string[] strPlays;
	[Space(10)]
	public Sprite[] sprPlays;
	/// <summary>
	/// Indexes 0 and 1 are the normal and pressed sprites while auto is off, 2 and 3 while it is
	/// on; the pressed states are only set when the array holds exactly four sprites.
	/// </summary>
	public Sprite[] sprAutos;
	/// <summary>
	/// Index 0 is shown when sound is off, index 1 when it is on.
	/// </summary>
	public Sprite[] sprSounds;
	[Space(10)]
	public GameObject gButtonHide;
	public GameObject gButtonPurchase;
	public GameObject gFreeSpin;
	public GameObject gEffectCoin;
	public GameObject gWinText;
	public GameObject gNotify;
	[Space(10)]
	public GameObject gEventXHu;
	public Image imgEventXHu;

	[HideInInspector]
	public ESSlotType1Data slotData;

	/// <summary>
	/// Up to 20 chat lines joined by newlines, built by AddChat and copied into txtChatContent.
	/// </summary>
	private string chatData = string.Empty;

	private Room roomLobby;
	private Room roomGame;
	private UserPlayingInfo cacheUserInfo;
	/// <summary>
	/// First-in first-out queue of spin results from "gameOver"; UpdateGame removes one per spin
	/// animation.
	/// </summary>
	private List<ESSlotType1Result> resultCaches;

	private bool isAuto;
	/// <summary>
	/// Set when the player chose to dig all remaining turns at once; HandleDiggingOver then totals
	/// every result into one popup instead of showing a single dig.
	/// </summary>
	private bool isClickFastDigg;
	private bool isFreeSpin;
	/// <summary>
	/// Running win total and spin count of the current free-spin series, shown in the finish popup
	/// and reset after it.
	/// </summary>
	private double moneyFreeSpin;
	private int numFreeSpin;
	/// <summary>
	/// Amount from the last "jackPot" message, shown by the jackpot popup and zeroed once that
	/// popup closes.
	/// </summary>
	private double moneyJackPot;
	/// <summary>
	/// Handles of the two running coroutines, kept so each can be stopped on its own without
	/// StopAllCoroutines.
	/// </summary>
	private IEnumerator playLastResult;
	private IEnumerator waitMachineFinish;
	/// <summary>
	/// Last spin played; PlayLastSpinResult replays its pay lines while the game is idle.
	/// </summary>
	private ESSlotType1Result lastResult;
	private int countChat;

	/// <summary>
	/// Loaded once from a text asset on the first demo start and reused afterwards.
	/// </summary>
	private ESSlotType1DemoConfig demoConfig;
	/// <summary>
	/// Results pre-rolled for free spins won in demo; DemoSpin takes from the front before rolling
	/// new ones.
	/// </summary>
	private List<ESSlotType1Result> demoFreeTurns;
	/// <summary>
	/// Bet value in use before demo started, looked up again by value when demo ends.
	/// </summary>
	private int realBetValue;
	private bool isPlayDemo;

	private string[] rankAllDatas;
	private string[] rankMoneyDatas;
	/// <summary>
	/// Win list from "getInfoWinList", handed to the info layer together with the top-jackpot data.
	/// </summary>
	private string[] winList;

	private string zoneName;
	/// <summary>
	/// These two flags tell OnJoinRoomResponse which join just finished: a successful connection
	/// sets the lobby flag, and a found game room switches to the game flag.
	/// </summary>
	private bool isJoinLobby;
	private bool isJoinGame;

	[HideInInspector]
	public DLocalSlotConfig slotConfig;

	/// <summary>
	/// Multiplier applied to the shown jackpot; it is 1 unless LoadEvent finds an event above 1 for
	/// the current bet.
	/// </summary>
	private int multiXHu;

	[HideInInspector]
	public MGameData mGameData;

	#endregion

	#region override

	/// <summary>
	/// Pausing drops the connection and the UI state; resuming rebuilds both through Init, and the
	/// server's "userDidEnter" restores any unfinished digging or free spins. In demo play resuming
	/// starts the demo again, with no connection.
	/// </summary>
	void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			XODebug.Log("PAUSE " + Common.HEX_YELLOW);
			RemoveListener();
			SFSDisconnect();
			// Besides ClearUI, this stops every coroutine, the heartbeat included, so nothing runs
			// against the dropped connection.
			ClearInGameUI();
		}
		else
		{
			XODebug.Log("UNPAUSE " + Common.HEX_BLUE);
			if (isPlayDemo)
			{
				InitPlayDemo();
			}
			else
			{
				Init();
			}
		}
	}

	public override void StartLayer()
	{
		base.StartLayer();
	}

	public override void ShowLayer()
	{
		base.ShowLayer();
		// Background audio plays only when settings aren't locked by lock_all and the player
		// hasn't turned sound off.
		audioBackground.enabled = !Database.Instance.LockSetting().lock_all && !Database.Instance.dLocal.dLocalModel.isOffSound;
		imgSound.sprite = Database.Instance.dLocal.dLocalModel.isOffSound ? sprSounds[0] : sprSounds[1];

		// Subscribed here and removed in BeforeHideLayer, so history and rank replies reach this
		// layer only while it is shown.
		WebServiceController.Instance.OnWebServiceResponse += OnWebServiceResponse;

		MenuTopJackpot.Instance.Hide();
		MenuTableTopJackpot.Instance.Hide();

		Init();
	}

	public override void ReloadLayer()
	{
		base.ReloadLayer();
	}

	public override void EnableLayer()
	{
		base.EnableLayer();
	}

	public override void DisableLayer()
	{
		base.DisableLayer();
	}

	public override void BeforeHideLayer()
	{
		base.BeforeHideLayer();
		audioBackground.enabled = false;
		WebServiceController.Instance.OnWebServiceResponse -= OnWebServiceResponse;
		RemoveListener();
		SFSDisconnect();
	}

	public override void OnLayerCloseDone()
	{
		base.OnLayerCloseDone();
		UILayerController.Instance.RemoveLayerGame();
	}

	public override void HideLayer()
	{
		base.HideLayer();
		// Demo is turned off and all coroutines stopped before ClearUI, which also closes any of
		// this game's popup layers still open.
		isPlayDemo = false;
		playLastResult = null;
		waitMachineFinish = null;
		this.StopAllCoroutines();
		lastResult = null;
		ClearUI();

		MenuTopJackpot.Instance.ReShow();
		MenuTableTopJackpot.Instance.Show();
	}

	public override void DestroyLayer()
	{
		base.DestroyLayer();
		AssetbundlesManager.Instance.ClearAssetBundleByKey(_BundleName);
	}



	protected override void AddListener()
	{
		base.AddListener();
		Database.Instance.OnUserUpdateEvent += OnUserUpdateEvent;
	}

	protected override void RemoveListener()
	{
		base.RemoveListener();
		Database.Instance.OnUserUpdateEvent -= OnUserUpdateEvent;
	}

	public override void Close()
	{
		// Listeners are removed and the connection dropped before the base close, so no server
		// event arrives at a closing layer.
		RemoveListener();
		SFSDisconnect();
		base.Close();
	}

	#endregion

	#region handle button

	// Button Play Demo
	public void ButtonPlayDemoClickListener()
	{
		// Entering demo drops the server connection and clears the in-game UI; leaving demo stops
		// the demo coroutines and runs a fresh Init, which reconnects.
		isPlayDemo = !isPlayDemo;
		if (isPlayDemo)
		{
			RemoveListener();
			SFSDisconnect();

			ClearInGameUI();

			if (imgPlay != null)
			{
				imgPlay.sprite = sprPlays[0];
			}
			if (txtDemoPlay != null)
			{
				txtDemoPlay.text = strPlays[0];
			}

			// Kept so the bet used before the demo can be looked up again when demo ends.
			realBetValue = slotData.GetCurrentBet();
			InitPlayDemo();
		}
		else
		{
			playLastResult = null;
			waitMachineFinish = null;
			this.StopAllCoroutines();
			lastResult = null;
			// The cache still holds a demo balance; dropping it keeps FirstShowData's
			// UpdateMyMoney from showing that balance after reconnecting.
			cacheUserInfo = null;
			if (imgPlay != null)
			{
				imgPlay.sprite = sprPlays[1];
			}
			if (txtDemoPlay != null)
			{
				txtDemoPlay.text = strPlays[1];
			}

			slotData.indexBet = slotData.bets.IndexOf(realBetValue);
			Init();
		}
	}

	public void ButtonRunInBackgroundClickListener()
	{
		((LSlotRunBackground)UILayerController.Instance.ShowLayer(UILayerKey.LSlotRunBackground)).ShowPopup(RunInBackground, slotConfig);
	}

	public void ButtonInfoClickListener()
	{
		UILayerController.Instance.ShowLayer(UILayerKey.LSlotInfoType1, _BundleName, (layer) =>
		{
			((LSlotInfoType1)layer).InitHelp();
		});
	}

	public void ButtonSoundClickListener()
	{
		// The stored sound flag is flipped, and the icon and background audio are then refreshed
		// from it.
		Database.Instance.SaveMusic(!Database.Instance.dLocal.dLocalModel.isOffSound);
		imgSound.sprite = Database.Instance.dLocal.dLocalModel.isOffSound ? sprSounds[0] : sprSounds[1];
		audioBackground.enabled = !Database.Instance.LockSetting().lock_all && !Database.Instance.dLocal.dLocalModel.isOffSound;
	}

	public void ButtonBackClickListener()
	{
		LPopup.OpenPopupOutRoom(LeaveRoomListener);
	}

	public void ButtonHistoryClickListener()
	{
		UILayerController.Instance.ShowLoading();
		// The reply comes back through OnWebServiceResponse as GetLogSlot, which hides the loading
		// shown here.
		SendRequest.SendGetLogSlot(Database.Instance.currentGame, 1, 10);
	}

	public void ButtonRankClickListener()
	{
		UILayerController.Instance.ShowLoading();
		// Rank takes two steps: the room extension replies with "getInfoWinList", whose handler
		// asks the web service for the top jackpots, and that GetTopJackpotSlot reply opens or
		// refreshes the info layer.
		SFSSendRoomExtensionRequest("getInfoWinList", null);
	}

	public void ButtonCloseChatClickListener()
	{
		gChatGroup.SetActive(false);
	}

	public void ButtonChatClickListener()
	{
		inputChat.text = string.Empty;
		gChatGroup.SetActive(!gChatGroup.activeSelf);
	}

	public void ButtonSendClickListener()
	{
		// Empty input sends nothing; non-empty input is cleared either way, and only text with
		// something left after trimming is sent.
		if (string.IsNullOrEmpty(inputChat.text))
		{
			return;
		}

		string content = inputChat.text;
		inputChat.text = string.Empty;
		if (content.Trim().Length > 0)
		{
			SFSSendChatInGameRequest(content.Trim(), Database.Instance.UserInfo().username, Database.Instance.UserInfo().displayName);
		}
	}

	public void ButtonLineClickListener()
	{
		// The last-result animation and win highlights are stopped so the line picker shows only
		// the selected lines; OnSelectLineClose restarts the animation.
		StopAnimLastResult();
		ShowLineSelected(-1);
		slotMachine.HideItemWin();

		UILayerController.Instance.ShowLayer(UILayerKey.LSlotSelectLineType1, _BundleName, (layer) =>
		{
			((LSlotSelectLineType1)layer).Init(slotData.lines, OnSelectLine, OnSelectLineClose);
		});
	}

	public void ButtonSieuTocClickListener()
	{
		// The flag is saved with the local data and then applied to the button and the machine
		// speed by LoadSieuToc.
		slotConfig.isSieuToc = !slotConfig.isSieuToc;
		Database.Instance.SaveLocalData();
		LoadSieuToc();
	}

	public void ButtonAutoSpinClickListener()
	{
		// Auto spin needs at least one line selected.
		if (slotData.lines.Count > 0)
		{
			isAuto = !isAuto;
			if (imgAuto != null)
			{
				imgAuto.sprite = isAuto ? sprAutos[2] : sprAutos[0];
				// The pressed sprite is only set when the array holds all four sprites.
				if (sprAutos.Length == 4)
				{
					SpriteState state = new SpriteState();
					state = btAutoSpin.spriteState;
					state.highlightedSprite = isAuto ? sprAutos[2] : sprAutos[0];
					state.pressedSprite = isAuto ? sprAutos[3] : sprAutos[1];
					btAutoSpin.spriteState = state;
				}
			}
			if (txtButtonAuto != null)
			{
				txtButtonAuto.text = isAuto ? "DỪNG" : "TỰ QUAY";
			}

			if (isAuto)
			{
				// Turning auto on while idle spins at once through UpdateGame's "spinning" branch;
				// turning it off only lets the current spin finish, after which UpdateGame
				// re-enables the buttons.
				UpdateGame(false);
			}
		}
		else
		{
			ShowNotify("XIN VUI LÒNG CHỌN DÒNG CƯỢC");
		}
	}

	public void ButtonSpinClickListener()
	{
		// With too little money, auto is turned off through its own toggle, and UpdateGame(false),
		// finding the game idle, then re-enables the buttons because auto is now off.
		if (slotData.myMoney < slotData.GetTotalBet())
		{
			LPopup.OpenPopupKhongDuTien();
			if (isAuto)
			{
				ButtonAutoSpinClickListener();
				UpdateGame(false);
			}
		}
		else if (slotData.lines.Count > 0)
		{
			AudioController.Instance.PlayAudio(_SoundStart);
			// The bet is taken from the shown balance at once; a balance pushed later replaces it
			// through UpdateMyMoney or OnUserUpdateEvent.
			slotData.myMoney -= slotData.GetTotalBet();
			LoadMyMoney();
			if (isPlayDemo)
			{
				DemoSpin();
			}
			else
			{
				// Buttons stay off until UpdateGame re-enables them after the result plays, or
				// until HandleGameOver receives an empty result.
				DisableButton();
				SFSSendSlotBetRequest(slotData.GetCurrentBet(), slotData.lines);
			}
		}
		else
		{
			ShowNotify("XIN VUI LÒNG CHỌN DÒNG CƯỢC");
		}
	}

	public void ButtonBetNextClickListener()
	{
		// The index isn't bounded here; LoadBetType disables the buttons at the ends of the list
		// or wraps the index when there is no back button.
		slotData.indexBet++;
		LoadBetType();
	}

	public void ButtonBetBackClickListener()
	{
		slotData.indexBet--;
		LoadBetType();
	}

	public void ButtonPurchaseClickListener()
	{
		UILayerController.Instance.ShowLayer(UILayerKey.LInAppPurchase, _BundleName, null);
	}

	// Input
	public void OnInputChatDone()
	{
		ButtonSendClickListener();
	}

	/*********************************************************************************************************/
	// BUTTON TEST
	/*********************************************************************************************************/
	public void ButtonSpinTestClickListener(int sudo)
	{
		SFSSendSlotBetTestRequest(slotData.GetCurrentBet(), slotData.lines, sudo);
	}

	#endregion

	#region HANDLE DATA

	private void OnWebServiceResponse(WebServiceCode.Code code, WebServiceStatus.Status status, string data, string baseData)
	{
		switch (code)
		{
			case WebServiceCode.Code.GetTopJackpotSlot:

				UILayerController.Instance.HideLoading();
				if (status == WebServiceStatus.Status.OK)
				{
					// baseData is the raw body; an info layer that is already open is reused to
					// show the new page rather than opening another one.
					ESSlotType1TopJackpot wsDataRank = JsonUtility.FromJson<ESSlotType1TopJackpot>(baseData);
					LSlotInfoType1 lSlotInfo = UILayerController.Instance.GetLayer<LSlotInfoType1>();
					if (lSlotInfo == null)
					{
						UILayerController.Instance.ShowLayer(UILayerKey.LSlotInfoType1, _BundleName, (layer) =>
						{
							((LSlotInfoType1)layer).InitRank(wsDataRank, winList);
						});
					}
					else
					{
						lSlotInfo.ShowJackpotPageData(wsDataRank);
					}
				}

				break;

			case WebServiceCode.Code.GetLogSlot:
				
				UILayerController.Instance.HideLoading();
				if (status == WebServiceStatus.Status.OK)
				{
					ESSlotType1Log wsDataHistory = JsonUtility.FromJson<ESSlotType1Log>(baseData);
					LSlotInfoType1 lSlotInfo = UILayerController.Instance.GetLayer<LSlotInfoType1>();
					if (lSlotInfo == null)
					{
						UILayerController.Instance.ShowLayer(UILayerKey.LSlotInfoType1, _BundleName, (layer) =>
						{
							((LSlotInfoType1)layer).InitHistory(wsDataHistory);
						});
					}
					else
					{
						lSlotInfo.ShowHistoryPageData(wsDataHistory);
					}
				}

				break;

			case WebServiceCode.Code.GetTopJackpot:

				if (status == WebServiceStatus.Status.OK)
				{
					// A refreshed top-jackpot list makes LoadEvent recompute the multiplier for
					// the current bet.
					LoadEvent();
				}

				break;
		}
	}

	protected override void OnUserFindResult(BaseEvent resData)
	{
		UILayerController.Instance.HideLoading();

		List<User> users = new List<User>();

		if (resData.Params.Contains("users"))
		{
			users = (List<User>)resData.Params["users"];
		}

		Debug.LogError("USER COUNT " + users.Count);

		foreach (var user in users)
		{
			XODebug.LogError("UserName " + user.Name);
		}
	}

	protected override void OnConnectionResponse(BaseEvent resData)
	{
		// After connecting, the client logs into the zone; the lobby flag is set first so that the
		// next room join is read as the lobby.
		if ((bool)resData.Params["success"])
		{
			isJoinLobby = true;
			isJoinGame = false;
			SFSSendLoginRequest(Database.Instance.UserInfo().uid, Database.Instance.UserInfo().session_id, zoneName);
		}
		else
		{
			UILayerController.Instance.HideLoading();
			// The popup's confirmation runs CloseConnection, which closes this layer.
			LPopup.OpenPopupConnectionError(CloseConnection);
		}
	}

	protected override void OnConnectionLostResponse(BaseEvent resData)
	{
		UILayerController.Instance.HideLoading();
		LPopup.OpenPopupConnectionError(CloseConnection);
	}

	protected override void OnLoginResponse(BaseEvent resData)
	{

	}

	protected override void OnLoginErrorResponse(BaseEvent resData)
	{
		UILayerController.Instance.HideLoading();
		OpenErrorPopup(resData, CloseConnection);
	}

	protected override void OnJoinRoomResponse(BaseEvent resData)
	{
		if (isJoinLobby)
		{
			// Once in the lobby, the game room is searched by group; OnRoomFindResponse joins it.
			roomLobby = (Room)resData.Params["room"];

			SFSFindGameRequestByGroupId(_GroupId);
		}
		else if (isJoinGame)
		{
			UILayerController.Instance.HideLoading();
			roomGame = (Room)resData.Params["room"];
			// The bet list comes from the room variable "roomDetails" as strings. Nothing is drawn
			// yet: FirstShowData runs when "userDidEnter" arrives.
			SFSObject roomDetails = (SFSObject)roomGame.GetVariable("roomDetails").GetSFSObjectValue();
			XODebug.LogWarning("roomDetails: " + roomDetails.GetDump());
			string[] listBet = roomDetails.GetUtfStringArray("listBet");
			slotData.bets = new List<int>();
			foreach (string bet in listBet)
			{
				slotData.bets.Add(int.Parse(bet));
			}
			// Jackpots start as three zeros until "userDidEnter" or a "gameInfo" room variable
			// supplies them.
			slotData.jackpots = new List<double> { 0, 0, 0 };
		}
	}

	protected override void OnJoinRoomErrorResponse(BaseEvent resData)
	{
		UILayerController.Instance.HideLoading();
		LPopup.OpenPopupConnectionError(CloseConnection);
	}

	protected override void OnRoomFindResponse(BaseEvent resData)
	{
		bool error = true;

		if (resData.Params.Contains("rooms"))
		{
			List<Room> rooms = (List<Room>)resData.Params["rooms"];

			if (rooms != null && rooms.Count > 0)
			{
				error = false;
				isJoinLobby = false;
				isJoinGame = true;
				// Only the first room found is joined, and the game flag makes OnJoinRoomResponse
				// read it as the game room.
				SFSJoinRoomRequest(rooms[0].Id, roomLobby.Id, string.Empty);
			}
		}

		if (error)
		{
			UILayerController.Instance.HideLoading();
			LPopup.OpenPopupConnectionError(CloseConnection);
		}
	}

	protected override void OnExtensionResponse(BaseEvent resData)
	{
		SFSObject sfso = (SFSObject)resData.Params["params"];

		string command = sfso.GetUtfString("command");

		// A response with success false stops here, showing its description as an error notice
		// when there is one; a response without the key counts as a success.
		if (sfso.ContainsKey("success"))
		{
			bool success = sfso.GetBool("success");

			if (!success)
			{
				string description = sfso.GetUtfString("description");

				if (!string.IsNullOrEmpty(description))
				{
					NotifyController.Instance.Init(description, NotifyController.TypeNotify.Error);
				}
				return;
			}
		}

		switch (command)
		{
			case "userDidEnter":
				HandleUserDidEnter(sfso);
				break;
			case "sprin":
				HandleSprin(sfso);
				break;
			case "digging":
				HandleDigging(sfso);
				break;
			case "freeTurn":
				HandleFreeTurn(sfso);
				break;
			case "diggingOver":
				HandleDiggingOver(sfso);
				break;
			case "gameOver":
				HandleGameOver(sfso);
				break;
			case "jackPot":
				HandleJackPot(sfso);
				break;
			case "getInfoWinList":
				HandleGetInfoWinList(sfso);
				break;
		}
	}

	protected override void OnPublicMessageEvent(BaseEvent resData)
	{
		Room room = (Room)resData.Params["room"];

		// Chat from any room other than the joined game room, matched by both name and id, is
		// ignored.
		if (!room.Name.Equals(roomGame.Name) || room.Id != roomGame.Id)
		{
			return;
		}

		SFSObject sfso = (SFSObject)resData.Params["data"];

		string command = sfso.GetUtfString("command");

		switch (command)
		{
			case "chat":
				HandleChat(sfso);
				break;
		}
	}

	protected override void OnUserVariablesUpdateEvent(BaseEvent resData)
	{
		if (!resData.Params.Contains("user"))
		{
			return;
		}

		SFSUser user = (SFSUser)resData.Params["user"];

		// Only the local user's variables are cached; the cached balance reaches the screen
		// through UpdateMyMoney.
		if (user.IsItMe)
		{
			cacheUserInfo = new UserPlayingInfo(user);
			Database.Instance.UpdateUserInfo(cacheUserInfo);
		}
	}

	protected override void OnRoomVariablesUpdateEvent(BaseEvent resData)
	{
		if (resData.Params.Contains("changedVars"))
		{
			List<string> changedVars = (List<string>)resData.Params["changedVars"];
			if (changedVars != null)
			{
				if (changedVars.Contains("gameInfo"))
				{
					if (roomGame != null)
					{
						if (roomGame.ContainsVariable("gameInfo"))
						{
							SFSObject data = (SFSObject)roomGame.GetVariable("gameInfo").GetSFSObjectValue();
							if (data.ContainsKey("jackPot"))
							{
								string[] jackPot = data.GetUtfStringArray("jackPot");
								// The jackpot list is rebuilt only when its length differs from
								// the server's, then each entry is parsed as a double before
								// LoadJackpot redraws.
								if (slotData.jackpots == null || slotData.jackpots.Count != jackPot.Length)
								{
									slotData.jackpots = new List<double>();
									for (int i = 0; i < jackPot.Length; i++)
									{
										slotData.jackpots.Add(0);
									}
								}
								for (int i = 0; i < jackPot.Length; i++)
								{
									slotData.jackpots[i] = double.Parse(jackPot[i]);
								}
								LoadJackpot();
							}
						}
					}
				}
			}
		}
	}

	#endregion

	#region UPDATE USER INFO

	public void OnUserUpdateEvent(UserPlayingInfo newInfo)
	{
		// When the new info equals cacheUserInfo, the balance is left for UpdateMyMoney to apply;
		// otherwise it is shown at once.
		if (cacheUserInfo == null || !newInfo.Equals(cacheUserInfo))
		{
			slotData.myMoney = newInfo.coin;
			LoadMyMoney();
		}
	}

	#endregion

	#region HANDLE POPUP

	private void CloseConnection(bool isOk)
	{
		// A declined popup leaves the layer as it is.
		if (isOk)
		{
			RemoveListener();
			SFSDisconnect();
			ClearUI();
			Close();
		}
	}

	private void LeaveRoomListener(bool isOk)
	{
		if (isOk)
		{
			// The dig layer is closed first, since CloseConnection's ClearUI only closes layers
			// once the connection is gone.
			LSlotDaoVangType1 lDaoVang = UILayerController.Instance.GetLayer<LSlotDaoVangType1>();
			if (lDaoVang != null)
			{
				lDaoVang.Close();
			}
			CloseConnection(true);
		}
	}

	private void RunInBackground(bool isOk)
	{
		if (isOk)
		{
			// This layer is handed to RunSlotBackground before the connection is dropped and the
			// layer closed.
			RunSlotBackground.Instance.RunBackground(this);

			RemoveListener();
			SFSDisconnect();
			ClearUI();
			Close();
		}
	}

	public void OnSelectLine(List<int> lines)
	{
		slotData.lines = null;
		slotData.lines = lines;
		LoadLineSelected();
		ShowLineSelected(-1);
	}

	public void OnSelectLineClose()
	{
		ShowLineSelected(2);
		StartAnimLastResult();
	}

	#endregion

	#region PROCESS GAME

	public void Init()
	{
		mGameData = Database.Instance.gameData;

		// Both the game data and the local slot config come from the first entry of the game data
		// list.
		slotConfig = Database.Instance.dLocal.GetSlotConfig(mGameData.datas[0].gid);

		// ClearUI runs before the new state is built; it also resets the rooms and stops the
		// coroutines held by handle.
		ClearUI();

		// When settings are locked, the button group is hidden and the purchase button shown.
		if (gButtonHide != null && Database.Instance.LockSetting().lock_all)
		{
			gButtonHide.SetActive(false);
			if (gButtonPurchase != null)
			{
				gButtonPurchase.SetActive(true);
			}
		}

		resultCaches = new List<ESSlotType1Result>();

		// A fresh data object on each Init; gameState "waiting" lets the UpdateGame call after
		// "userDidEnter" act.
		slotData = new ESSlotType1Data();
		slotData.gameState = "waiting";
		slotData.myMoney = Database.Instance.UserInfo().coin;
		slotData.username = Database.Instance.UserInfo().uid;

		ConnectServer();
	}

	void ConnectServer()
	{
		// Loading stays up until the game room is joined or an error popup appears; listeners are
		// attached before SFSInit so the connection response isn't missed.
		UILayerController.Instance.ShowLoading();
		SFSCreateServer();
		AddListener();
		zoneName = _ZonePrefix + mGameData.datas[0].grid;
		SFSInit(Common.ConvertHostString(mGameData.datas[0].host), mGameData.datas[0].port, zoneName);
	}

	private void FirstShowData()
	{
		// Called once from "userDidEnter": the cached balance is applied first, then everything is
		// drawn and the heartbeat coroutine started, which runs until StopAllCoroutines.
		UpdateMyMoney();
		LoadBetType();
		LoadLineSelected();
		LoadMyMoney();
		LoadJackpot();
		LoadFreeSpin();
		StartCoroutine(SendHeartBeat());
	}

	void LoadBetType()
	{
		// With both arrow buttons, each is disabled at its end of the list; for example, with 4
		// bets and index 3, next is off. Without a back button, next always works and an index
		// past the end wraps to 0.
		if (btBetBack != null)
		{
			btBetBack.XOInteractable = slotData.indexBet > 0;
			btBetNext.XOInteractable = slotData.indexBet < slotData.bets.Count - 1;
		}
		else
		{
			if (slotData.indexBet >= slotData.bets.Count)
			{
				slotData.indexBet = 0;
			}
			btBetNext.XOInteractable = true;
		}

		xoTxtBet.SetNumber(slotData.GetCurrentBet());
		xoTxtTotalBet.UpdateNumber(slotData.GetTotalBet());

		// LoadEvent runs before LoadJackpot so the multiplier for the new bet is in place when the
		// jackpot is drawn.
		LoadEvent();
		LoadJackpot();
	}

	void LoadLineSelected()
	{
		txtLinePicked.text = slotData.GetNumberLineSelected().ToString();
		xoTxtTotalBet.UpdateNumber(slotData.GetTotalBet());
	}

	void LoadSieuToc()
	{
		btSieuToc.SetupAll(slotConfig.isSieuToc);
		slotMachine.SetSpeed(slotConfig.isSieuToc ? _MachineSpeedSieuToc : 1);
	}

	void UpdateMyMoney()
	{
		if (cacheUserInfo != null)
		{
			slotData.myMoney = cacheUserInfo.coin;
			cacheUserInfo = null;
			LoadMyMoney();
		}
	}

	void LoadMyMoney()
	{
		xoTxtMoney.UpdateNumber(slotData.myMoney);
	}

	void LoadJackpot()
	{
		// The shown jackpot is the stored value times the event multiplier; for example, 1,000,000
		// with multiplier 2 shows 2,000,000.
		xoTxtHu.UpdateNumber(slotData.GetJackpot() * multiXHu);
	}

	void LoadFreeSpin()
	{
		if (slotData.freeSpins > 0)
		{
			gFreeSpin.SetActive(true);
			txtFreeSpin.text = "Còn " + Common.FillColorString(slotData.freeSpins.ToString(), Common.HEX_GREEN_LIGHT) + " lượt quay miễn phí";
		}
		else
		{
			gFreeSpin.SetActive(false);
		}
	}

	void ShowNotify(string str)
	{
		txtNotify.text = str;
		gNotify.SetActive(true);
	}

	void ShowLineSelected(float timeHide)
	{
		slotMachine.ShowLineSelected(slotData.lines, timeHide);
	}

	#endregion

	#region CHAT

	private void AddChat(string name, string content)
	{
		if (countChat < 20)
		{
			countChat++;
		}
		else
		{
			chatData = chatData.Substring(chatData.IndexOf("\n") + 1);
		}
		// Every message but the very first is preceded by a newline.
		if (countChat > 1)
		{
			chatData += "\n";
		}
		// The name "admin" gets a different color from everyone else.
		chatData += Common.FillColorString(name + ": ", name.Equals("admin") ? Common.HEX_RED_LIGHT : Common.HEX_GREEN_LIGHT) + content;
	}

	#endregion

	#region EVENT X HU

	public void LoadEvent()
	{
		WSTopJackpot top = MenuTopJackpot.Instance.top;
		// Demo, a missing top list, no entry for this game and bet, or a multiple of 1 or less all
		// fall through to multiplier 1 with the icon hidden.
		if (!isPlayDemo && top != null && top.data != null)
		{
			List<WSTopJackpotItem> datas = top.GetDataByIdGame((int)ESCategory.Slots, mGameData.datas[0].gid);
			WSTopJackpotItem data = datas.FirstOrDefault(a =>
			{
				return a.RoomBet == slotData.GetCurrentBet();
			});
			if(data != null && data.Multiple > 1)
			{
				// The sprite is fetched again only when the icon was hidden or the multiple
				// changed.
				if (!gEventXHu.activeSelf || multiXHu != data.Multiple)
				{
					multiXHu = data.Multiple;
					gEventXHu.SetActive(true);
					imgEventXHu.sprite = SpriteController.Instance.GetSpriteIconXHu(multiXHu);
				}
				return;
			}
		}
		multiXHu = 1;
		gEventXHu.SetActive(false);
	}

	#endregion

	#region SLOT MACHINE

	private void ClearInGameUI()
	{
		playLastResult = null;
		waitMachineFinish = null;
		// Handles are cleared before StopAllCoroutines, so ClearUI's handle-based stops find
		// nothing left to stop.
		this.StopAllCoroutines();
		lastResult = null;
		ClearUI();
	}

	private void ClearUI()
	{
		StopAnimLastResult();
		StopWaitMachineFinish();
		// Speed and button state are reapplied from slotConfig each time the UI is cleared.
		LoadSieuToc();

		gEventXHu.SetActive(false);
		multiXHu = 1;

		isFreeSpin = false;
		moneyFreeSpin = 0;
		numFreeSpin = 0;
		isAuto = false;
		isClickFastDigg = false;
		if (imgAuto != null)
		{
			imgAuto.sprite = sprAutos[0];
			if (sprAutos.Length == 4)
			{
				SpriteState state = new SpriteState();
				state = btAutoSpin.spriteState;
				state.highlightedSprite = sprAutos[0];
				state.pressedSprite = sprAutos[1];
				btAutoSpin.spriteState = state;
			}
		}
		if (txtButtonAuto != null)
		{
			txtButtonAuto.text = "TỰ QUAY";
		}
		xoTxtHu.SetNumber(0);
		xoTxtMoney.SetNumber(0);
		xoTxtWin.SetNumber(0);
		xoTxtBet.SetNumber(0);
		xoTxtTotalBet.SetNumber(0);
		gNotify.SetActive(false);
		gWinText.SetActive(false);
		gFreeSpin.SetActive(false);
		gEffectCoin.SetActive(false);
		txtLinePicked.text = "0";
		slotMachine.ClearUI();
		DisableButton();
		xoTxtWin.SetNumber(0);
		slotMachine.EnableLineWinTrigger();

		gChatGroup.SetActive(false);

		// Room references are dropped; the next connection's join responses fill them again.
		roomLobby = null;
		roomGame = null;

		// Each of this game's popup layers that is still open is closed.
		LSlotPopupType1 lPopup = UILayerController.Instance.GetLayer<LSlotPopupType1>();
		if (lPopup != null)
		{
			lPopup.Close();
		}

		LSlotDaoVangType1 lDaoVang = UILayerController.Instance.GetLayer<LSlotDaoVangType1>();
		if (lDaoVang != null)
		{
			lDaoVang.Close();
		}

		LSlotWinType1 lWin = UILayerController.Instance.GetLayer<LSlotWinType1>();
		if (lWin != null)
		{
			lWin.Close();
		}

		LSlotInfoType1 lInfo = UILayerController.Instance.GetLayer<LSlotInfoType1>();
		if (lInfo != null)
		{
			lInfo.Close();
		}

		LSlotSelectLineType1 lSelectLine = UILayerController.Instance.GetLayer<LSlotSelectLineType1>();
		if (lSelectLine != null)
		{
			lSelectLine.Close();
		}
	}

	private void DisableButton()
	{
		if (outlineTxtLinePicked != null)
		{
			outlineTxtLinePicked.enabled = false;
		}
		if (btBet != null)
		{
			btBet.XOInteractable = false;
		}
		btLine.XOInteractable = false;
		if (btBetBack != null)
		{
			btBetBack.XOInteractable = false;
		}
		btBetNext.XOInteractable = false;
		// Auto stays usable while auto is on so the player can stop a running series; chat and
		// rank are off only in demo.
		btAutoSpin.XOInteractable = isAuto;
		btSpin.XOInteractable = false;
		btPlay.XOInteractable = false;

		btChat.XOInteractable = !isPlayDemo;
		btRank.XOInteractable = !isPlayDemo;
	}

	private void EnableButton()
	{
		if (outlineTxtLinePicked != null)
		{
			outlineTxtLinePicked.enabled = !isAuto && !isPlayDemo;
		}
		if (btBet != null)
		{
			btBet.XOInteractable = true;
		}
		// Line and bet choices stay off during auto and demo; without a back button, next stays on
		// because LoadBetType wraps the index.
		btLine.XOInteractable = !isAuto && !isPlayDemo;
		if (btBetBack != null)
		{
			btBetBack.XOInteractable = !isAuto && !isPlayDemo && slotData.indexBet > 0;
			btBetNext.XOInteractable = !isAuto && !isPlayDemo && slotData.indexBet < slotData.bets.Count - 1;
		}
		else
		{
			btBetNext.XOInteractable = true;
		}
		btAutoSpin.XOInteractable = true;
		btSpin.XOInteractable = true;
		btPlay.XOInteractable = true;

		btChat.XOInteractable = !isPlayDemo;
		btRank.XOInteractable = !isPlayDemo;
	}

	/// <summary>
	/// Handles the server's entry snapshot: jackpots, remaining free and digging turns, the server
	/// state, and the last bet and lines. It then draws everything and calls UpdateGame(false),
	/// which picks up a digging or free-turn state left from an earlier session.
	/// </summary>
	private void HandleUserDidEnter(SFSObject sfo)
	{
		XODebug.Log(sfo.GetDump(), Common.HEX_YELLOW);

		if (sfo.ContainsKey("jackPot"))
		{
			string[] jackPot = sfo.GetUtfStringArray("jackPot");
			if (slotData.jackpots == null || slotData.jackpots.Count != jackPot.Length)
			{
				slotData.jackpots = new List<double>();
				for (int i = 0; i < jackPot.Length; i++)
				{
					slotData.jackpots.Add(0);
				}
			}
			for (int i = 0; i < jackPot.Length; i++)
			{
				slotData.jackpots[i] = double.Parse(jackPot[i]);
			}
			LoadJackpot();
		}

		if (sfo.ContainsKey("userInfo"))
		{
			ISFSObject userInfo = sfo.GetSFSObject("userInfo");

			if (userInfo.ContainsKey("freeTurn"))
			{
				// A missing key resets the count to 0, so turns from a previous session don't
				// linger.
				slotData.freeSpins = int.Parse(userInfo.GetUtfString("freeTurn"));
			}
			else
			{
				slotData.freeSpins = 0;
			}
			if (userInfo.ContainsKey("diggTurn"))
			{
				slotData.digging = int.Parse(userInfo.GetUtfString("diggTurn"));
			}
			else
			{
				slotData.digging = 0;
			}
			if (userInfo.ContainsKey("gameState"))
			{
				slotData.serverState = userInfo.GetUtfString("gameState");
			}

			if (userInfo.ContainsKey("lastBet") && !userInfo.IsNull("lastBet"))
			{
				ISFSObject lastBet = userInfo.GetSFSObject("lastBet");
				if (lastBet != null)
				{
					if (lastBet.ContainsKey("money"))
					{
						int saveBet = int.Parse(lastBet.GetUtfString("money"));
						// The saved bet is matched by value against the room's bet list to get its
						// index.
						slotData.indexBet = slotData.bets.IndexOf(saveBet);
					}

					if (lastBet.ContainsKey("line"))
					{
						slotData.lines = lastBet.GetIntArray("line").ToList();
						if (slotData.lines == null)
						{
							slotData.lines = new List<int>();
						}
					}
				}
			}
		}

		FirstShowData();

		UpdateGame(false);
	}

	private void HandleSprin(SFSObject sfo)
	{
		// The state is recorded, and UpdateGame(false) acts on it only when idle; while a spin
		// plays, it is read when the animation asks for the next result.
		slotData.serverState = sfo.GetUtfString("gameState");

		UpdateGame(false);
	}

	private void HandleDigging(SFSObject sfo)
	{
		// Only the state is recorded; UpdateGame reads it after the queued result has played.
		slotData.serverState = sfo.GetUtfString("gameState");
	}

	private void HandleDiggingOverWebGL(SFSObject sfo)
	{
		ISFSArray result = sfo.GetSFSArray("result");

		LSlotDaoVangType1 lDaoVang = UILayerController.Instance.GetLayer<LSlotDaoVangType1>();

		if (isClickFastDigg)
		{
			slotData.digging = 0;

			if (lDaoVang != null)
			{
				lDaoVang.Close();
			}

			double moneyWin = 0;
			for (int i = 0; i < result.Count; i++)
			{
				ISFSObject item = result.GetSFSObject(i);
				moneyWin += item.GetInt("money");
			}

			UpdateMyMoney();

			slotData.serverState = "spinning";

			AudioController.Instance.PlayAudio("slot_vl_show_result_popup");

			LSlotPopupType1 lPopup = (LSlotPopupType1)UILayerController.Instance.ShowLayer(UILayerKey.LSlotPopupType1);
			lPopup.InitFinishDaoVang(moneyWin, result.Count, slotData.digging, OnPopupActionResult);
		}
		else
		{
			slotData.digging--;

			ESSlotType1DiggingBean diggingResult = new ESSlotType1DiggingBean((SFSObject)result.GetSFSObject(0));

			if (lDaoVang == null)
			{
				LSlotDaoVangType1 lNewDaoVang = (LSlotDaoVangType1)UILayerController.Instance.ShowLayer(UILayerKey.LSlotDaoVangType1);
				lNewDaoVang.Init(slotData.GetCurrentBet(), diggingResult, OnDaoVangDone);
			}
			else
			{
				lDaoVang.Init(slotData.GetCurrentBet(), diggingResult, OnDaoVangDone);
			}
		}
	}

	private void HandleDiggingOver(SFSObject sfo)
	{
		// Each entry is one dig result as JSON.
		string[] result = sfo.GetUtfStringArray("result");

		LSlotDaoVangType1 lDaoVang = UILayerController.Instance.GetLayer<LSlotDaoVangType1>();

		// Fast dig: all entries are summed into one popup, with the entry count as the number of
		// digs. For example, entries of 100, 50 and 0 show 150 over 3 digs.
		if (isClickFastDigg)
		{
			slotData.digging = 0;

			if (lDaoVang != null)
			{
				lDaoVang.Close();
			}

			double moneyWin = 0;
			foreach (string item in result)
			{
				ESSlotType1DiggingBean itemBean = JsonUtility.FromJson<ESSlotType1DiggingBean>(item);
				moneyWin += itemBean.money;
			}

			UpdateMyMoney();

			// The state is set locally so the popup's NextSpin action, through UpdateGame(true),
			// resumes normal spins.
			slotData.serverState = "spinning";

			AudioController.Instance.PlayAudio(_SoundShowPopup);

			UILayerController.Instance.ShowLayer(UILayerKey.LSlotPopupType1, _BundleName, (layer) =>
			{
				((LSlotPopupType1)layer).InitFinishDaoVang(moneyWin, result.Length, slotData.digging, OnPopupActionResult);
			});
		}
		else
		{
			// A single dig uses up one turn; the first entry is shown in the dig layer, which is
			// opened if needed, and OnDaoVangDone follows when it finishes.
			slotData.digging--;

			ESSlotType1DiggingBean diggingResult = JsonUtility.FromJson<ESSlotType1DiggingBean>(result[0]);

			if (lDaoVang == null)
			{
				UILayerController.Instance.ShowLayer(UILayerKey.LSlotDaoVangType1, _BundleName, (layer) =>
				{
					((LSlotDaoVangType1)layer).Init(slotData.GetCurrentBet(), diggingResult, OnDaoVangDone);
				});
			}
			else
			{
				lDaoVang.Init(slotData.GetCurrentBet(), diggingResult, OnDaoVangDone);
			}
		}
	}

	private void HandleFreeTurn(SFSObject sfo)
	{
		slotData.serverState = sfo.GetUtfString("gameState");
	}

	private void HandleGameOver(SFSObject sfo)
	{
		string result = string.Empty;

		if (sfo.ContainsKey("result"))
		{
			result = sfo.GetUtfString("result");
		}

		// An empty result shows an error popup; buttons come back only when no spin is playing.
		if (string.IsNullOrEmpty(result))
		{
			LPopup.OpenPopup("Lỗi", "Quay lỗi! Xin vui lòng thử lại", true);
			if (slotData.gameState == "waiting")
			{
				EnableButton();
			}
		}
		else
		{
			// The result is queued; it plays at once if the game is idle, or else after the spin
			// now playing calls UpdateGame(true).
			resultCaches.Add(JsonUtility.FromJson<ESSlotType1Result>(result));
			UpdateGame(false);
		}
	}

	private void HandleJackPot(SFSObject sfo)
	{
		string moneyAdd = sfo.GetUtfString("moneyAdd");
		moneyJackPot = double.Parse(moneyAdd);
	}

	private void HandleGetInfoWinList(SFSObject sfo)
	{
		if (sfo.ContainsKey("infoWinList"))
		{
			winList = sfo.GetUtfStringArray("infoWinList");
		}
		else
		{
			winList = new string[] { };
		}
		// The win list is kept for the info layer that the GetTopJackpotSlot reply opens.
		SendRequest.SendGetTopJackpotSlot(Database.Instance.currentGame, 1, 10);
	}

	private void HandleChat(SFSObject sfo)
	{
		AddChat(sfo.GetUtfString("displayName"), sfo.GetUtfString("content"));
		txtChatContent.text = chatData;
	}

	/// <summary>
	/// nextCache is true when a spin animation or a popup's NextSpin asks to move on while
	/// gameState is still "playing"; false acts only when idle.
	/// </summary>
	private void UpdateGame(bool nextCache)
	{
		gNotify.SetActive(false);

		if (nextCache || slotData.gameState == "waiting")
		{
			if (resultCaches.Count > 0)
			{
				slotData.gameState = "playing";
				ESSlotType1Result spiningResult = resultCaches[0];
				resultCaches.RemoveAt(0);
				PlaySlotMachine(spiningResult);
			}
			else
			{
				// With nothing queued, serverState decides. "spinning" returns to idle and either
				// replays the last result and enables the buttons, or spins again under auto.
				// "digging" opens the bonus popup unless a dig layer or popup is open. "freeTurn"
				// shows a notice.
				switch (slotData.serverState)
				{
					case "spinning":
						slotData.gameState = "waiting";
						if (!isAuto)
						{
							StartAnimLastResult();
							slotMachine.EnableLineWinTrigger();
							EnableButton();
						}
						else
						{
							ButtonSpinClickListener();
						}
						break;

					case "digging":
						LSlotDaoVangType1 lDaoVang = UILayerController.Instance.GetLayer<LSlotDaoVangType1>();
						LSlotPopupType1 lPopup = UILayerController.Instance.GetLayer<LSlotPopupType1>();
						if (lDaoVang == null && lPopup == null)
						{
							// Opened with the remaining digging turns and 0 free spins.
							UILayerController.Instance.ShowLayer(UILayerKey.LSlotPopupType1, _BundleName, (layer) =>
							{
								((LSlotPopupType1)layer).InitMiniGame(slotData.digging, 0, OnPopupActionResult);
							});
						}
						else
						{
							ShowNotify("ĐANG ĐÀO VÀNG DỞ! HÃY ĐỢI MỘT CHÚT");
						}
						break;

					case "freeTurn":
						ShowNotify("ĐANG QUAY MIỄN PHÍ DỞ! HÃY ĐỢI MỘT CHÚT");
						break;
				}
			}
		}
	}

	void PlaySlotMachine(ESSlotType1Result spiningResult)
	{
		StopAnimLastResult();
		xoTxtWin.UpdateNumber(0);
		gWinText.SetActive(false);
		slotMachine.HideLineWin();
		slotMachine.HideItemWin();
		slotMachine.DisableLineWinTrigger();

		DisableButton();

		// A pending free spin is used up here, before the reels turn, so slotData.freeSpins
		// already counts this spin; with none left, the series tallies are reset.
		if (slotData.freeSpins > 0)
		{
			isFreeSpin = true;
			slotData.freeSpins--;
		}
		else
		{
			numFreeSpin = 0;
			moneyFreeSpin = 0;
			isFreeSpin = false;
		}
		LoadFreeSpin();

		// The handle is stored so ClearUI can stop this coroutine on its own.
		waitMachineFinish = WaitMachineFinish(spiningResult);
		StartCoroutine(waitMachineFinish);
	}

	IEnumerator WaitMachineFinish(ESSlotType1Result result)
	{
		// Each symbol id is lowered by one before going to the machine; for example, 1 becomes 0.
		List<int> slotFakes = new List<int>();
		foreach (int i in result.slots)
		{
			slotFakes.Add(i - 1);
		}

		slotMachine.StartMachineLeftToRight(slotFakes);
		yield return new WaitForSeconds(0.5f);

		AudioController.Instance.PlayAudio(_SoundSpin);

		// Set before the reels stop, so the idle replay uses this spin once it is done.
		lastResult = result;

		// Wait Machine Finnish
		yield return new WaitUntil(() => !slotMachine.isRunning);

		if (result.payLines != null && result.payLines.Count > 0)
		{
			// All paying lines are shown together with the union of their matched cells; Distinct
			// drops cells shared by several lines.
			List<int> winLines = new List<int>();
			List<int> itemWins = new List<int>();
			foreach (ESSlotType1ResultLine item in result.payLines)
			{
				winLines.Add(item.line);
				itemWins.AddRange(item.matched);
			}
			itemWins = itemWins.Distinct().ToList();
			slotMachine.ShowLineAndItemWin(winLines, itemWins);

			gEffectCoin.SetActive(true);

			AudioController.Instance.PlayAudio(_SoundNormalWin);

			// The free-spin tally adds this spin's coins and, on a jackpot, the jackpot amount;
			// for example, 500 plus a 10,000 jackpot adds 10,500.
			if (isFreeSpin)
			{
				moneyFreeSpin += result.winCoins;
				if (result.isWinJackPot)
				{
					moneyFreeSpin += moneyJackPot;
				}
				numFreeSpin++;
			}

			if (result.isWinSpecial)
			{
				// ShowLayer hands the layer over through a callback, so the coroutine waits for
				// it, then waits again until the popup's close callback fires.
				LSlotWinType1 lWin = null;
				UILayerController.Instance.ShowLayer(UILayerKey.LSlotWinType1, _BundleName, (layer) =>
				{
					lWin = (LSlotWinType1)layer;
				});
				yield return new WaitUntil(() => lWin != null);
				bool isClose = false;
				lWin.InitBigWin(result.winCoins, () =>
				{
					isClose = true;
				});
				yield return new WaitUntil(() => isClose);
			}

			if (result.isWinJackPot)
			{
				// A 0.5 s gap separates the jackpot popup from a big-win popup that just closed.
				if (result.isWinSpecial)
				{
					yield return new WaitForSeconds(0.5f);
				}

				LSlotWinType1 lWin = null;
				UILayerController.Instance.ShowLayer(UILayerKey.LSlotWinType1, _BundleName, (layer) =>
				{
					lWin = (LSlotWinType1)layer;
				});
				yield return new WaitUntil(() => lWin != null);
				bool isClose = false;
				lWin.InitJackPot(moneyJackPot, () =>
				{
					isClose = true;
				});
				yield return new WaitUntil(() => isClose);
				moneyJackPot = 0;
			}

			// The held balance is applied only now, after the popups, and the win text appears
			// only when coins were won.
			UpdateMyMoney();
			xoTxtWin.UpdateNumber(result.winCoins);
			if (result.winCoins > 0)
			{
				txtWinMoney.text = Common.ConvertStringMoney(result.winCoins);
				gWinText.SetActive(true);
			}

			yield return new WaitForSeconds(1.5f);

			// Won free spins and digging turns are added first, so winning more free spins on the
			// last one keeps the series going; for example, 0 left plus 3 won leaves 3 and skips
			// the finish popup.
			if (result.digging > 0 || result.freeSpins > 0)
			{
				if (result.freeSpins > 0)
				{
					slotData.freeSpins += result.freeSpins;
				}
				if (result.digging > 0)
				{
					slotData.digging += result.digging;
				}

				if (isFreeSpin && slotData.freeSpins <= 0)
				{
					isFreeSpin = false;

					LSlotPopupType1 lPopup = null;
					UILayerController.Instance.ShowLayer(UILayerKey.LSlotPopupType1, _BundleName, (layer) =>
					{
						lPopup = (LSlotPopupType1)layer;
					});
					yield return new WaitUntil(() => lPopup != null);

					// This finish popup gets no action callback; after 5 seconds the bonus popup
					// below opens, and its action continues the game.
					lPopup.InitFinishFreeSpin(moneyFreeSpin, numFreeSpin, 5, null);
					yield return new WaitForSeconds(5);

					moneyFreeSpin = 0;
					numFreeSpin = 0;
				}

				LoadFreeSpin();

				AudioController.Instance.PlayAudio(_SoundBonus);

				LSlotPopupType1 lBonusPopup = null;
				UILayerController.Instance.ShowLayer(UILayerKey.LSlotPopupType1, _BundleName, (layer) =>
				{
					lBonusPopup = (LSlotPopupType1)layer;
				});
				yield return new WaitUntil(() => lBonusPopup != null);

				// The coroutine ends here; OnPopupActionResult drives the next step from the
				// player's choice.
				lBonusPopup.InitMiniGame(result.digging, result.freeSpins, OnPopupActionResult);
			}
			else if (isFreeSpin && slotData.freeSpins <= 0)
			{
				// Last free spin with no bonus: the finish popup's action resumes the game through
				// OnPopupActionResult.
				isFreeSpin = false;

				AudioController.Instance.PlayAudio(_SoundShowPopup);

				LSlotPopupType1 lPopup = null;
				UILayerController.Instance.ShowLayer(UILayerKey.LSlotPopupType1, _BundleName, (layer) =>
				{
					lPopup = (LSlotPopupType1)layer;
				});
				yield return new WaitUntil(() => lPopup != null);

				lPopup.InitFinishFreeSpin(moneyFreeSpin, numFreeSpin, -1, OnPopupActionResult);

				moneyFreeSpin = 0;
				numFreeSpin = 0;
			}
			else
			{
				yield return new WaitForSeconds(_TimeWaitNextSpin);
				// The handle is cleared before UpdateGame(true) so the next PlaySlotMachine stores
				// a fresh one.
				waitMachineFinish = null;
				UpdateGame(true);
			}
		}
		else if (isFreeSpin)
		{
			// A losing free spin still counts toward the series, and the last one shows the finish
			// popup.
			numFreeSpin++;

			if (slotData.freeSpins <= 0)
			{
				isFreeSpin = false;

				AudioController.Instance.PlayAudio(_SoundShowPopup);

				LSlotPopupType1 lPopup = null;
				UILayerController.Instance.ShowLayer(UILayerKey.LSlotPopupType1, _BundleName, (layer) =>
				{
					lPopup = (LSlotPopupType1)layer;
				});
				yield return new WaitUntil(() => lPopup != null);

				lPopup.InitFinishFreeSpin(moneyFreeSpin, numFreeSpin, -1, OnPopupActionResult);

				moneyFreeSpin = 0;
				numFreeSpin = 0;
			}
			else
			{
				yield return new WaitForSeconds(_TimeWait0Line);
				waitMachineFinish = null;
				UpdateGame(true);
			}
		}
		else
		{
			yield return new WaitForSeconds(_TimeWait0Line);
			waitMachineFinish = null;
			UpdateGame(true);
		}
	}

	void StopWaitMachineFinish()
	{
		if (waitMachineFinish != null)
		{
			StopCoroutine(waitMachineFinish);
			waitMachineFinish = null;
		}
	}

	void StartAnimLastResult()
	{
		StopAnimLastResult();

		// The replay starts over only when the last result has pay lines.
		if (lastResult != null && lastResult.payLines.Count > 0)
		{
			playLastResult = PlayLastSpinResult(lastResult);
			StartCoroutine(playLastResult);
		}
	}

	void StopAnimLastResult()
	{
		if (playLastResult != null)
		{
			StopCoroutine(playLastResult);
			playLastResult = null;
		}
	}

	/// <summary>
	/// Loops until stopped: each pay line is shown alone for 2.5 s, then all of them together for 3
	/// s, with the win text when coins were won. For example, 3 lines give a 10.5 s cycle after a
	/// first 1.5 s pause.
	/// </summary>
	IEnumerator PlayLastSpinResult(ESSlotType1Result result)
	{
		slotMachine.HideLineWin();
		slotMachine.HideItemWin();

		yield return new WaitForSeconds(1.5f);

		while (true)
		{
			gWinText.SetActive(false);
			List<int> winLines = new List<int>();
			List<int> itemWins = new List<int>();
			foreach (ESSlotType1ResultLine item in result.payLines)
			{
				slotMachine.HideItemWin();
				yield return new WaitForEndOfFrame();
				winLines.Add(item.line);
				itemWins.AddRange(item.matched);
				slotMachine.ShowLineAndItemWin(new List<int> { item.line }, item.matched);
				yield return new WaitForSeconds(2.5f);
			}
			if (result.winCoins > 0)
			{
				gWinText.SetActive(true);
			}
			slotMachine.ShowLineAndItemWin(winLines, itemWins);
			yield return new WaitForSeconds(3);
		}
	}

	/// <summary>
	/// Called by the dig layer after one dig: the held balance is applied and a finish popup shows
	/// the dig's money, a count of 1 and the turns left.
	/// </summary>
	public void OnDaoVangDone(ESSlotType1DiggingBean diggingResult)
	{
		UpdateMyMoney();

		AudioController.Instance.PlayAudio(_SoundShowPopup);
		UILayerController.Instance.ShowLayer(UILayerKey.LSlotPopupType1, _BundleName, (layer) =>
		{
			((LSlotPopupType1)layer).InitFinishDaoVang(diggingResult.money, 1, slotData.digging, OnPopupActionResult);
		});
	}

	public void OnPopupActionResult(LSlotPopupType1.SlotPopupType1Action action)
	{
		switch (action)
		{
			// NextSpin closes any dig layer and moves on with UpdateGame(true) whatever gameState
			// is.
			case LSlotPopupType1.SlotPopupType1Action.NextSpin:
				LSlotDaoVangType1 lDaoVang = UILayerController.Instance.GetLayer<LSlotDaoVangType1>();
				if (lDaoVang != null)
				{
					lDaoVang.Close();
				}
				UpdateGame(true);
				break;

			case LSlotPopupType1.SlotPopupType1Action.NextDigg:
				isClickFastDigg = false;
				if (isPlayDemo)
				{
					DemoDigg("digging");
				}
				else
				{
					SFSSendSlotDiggActionRequest("digging");
				}
				break;

			// The flag makes HandleDiggingOver total all remaining digs instead of showing one.
			case LSlotPopupType1.SlotPopupType1Action.FastDigg:
				isClickFastDigg = true;
				if (isPlayDemo)
				{
					DemoDigg("diggingMulti");
				}
				else
				{
					SFSSendSlotDiggActionRequest("diggingMulti");
				}
				break;
		}
	}

	#endregion

	#region PLAY DEMO

	/// <summary>
	/// Resets turns and sets the money, bet and that bet's jackpot from the demo config; the config
	/// is loaded only on the first call.
	/// </summary>
	private void InitPlayDemo()
	{
		if (demoConfig == null)
		{
			string jsonDemo = Common.LoadTextAsset("Data/SlotVoLamConfig").text;
			demoConfig = JsonUtility.FromJson<ESSlotType1DemoConfig>(jsonDemo);
		}

		XODebug.LogWarning("PLAY DEMO");

		demoFreeTurns = new List<ESSlotType1Result>();
		slotData.digging = 0;
		slotData.freeSpins = 0;
		slotData.myMoney = demoConfig.money;
		slotData.indexBet = slotData.bets.IndexOf(demoConfig.bet_value);
		slotData.jackpots[slotData.indexBet] = demoConfig.jackpot;
		slotData.gameState = "waiting";
		// The demo plays all 20 lines (the line button is off in demo).
		slotData.lines = new ESSlotType1Data().lines;
		LoadBetType();
		LoadLineSelected();
		LoadMyMoney();
		LoadJackpot();
		LoadFreeSpin();
		EnableButton();
		// Overwrites the count drawn by LoadLineSelected.
		txtLinePicked.text = "20";
	}

	/// <summary>
	/// Plays the server's part locally: it takes a queued free turn or rolls a result, stores the
	/// balance after the spin in cacheUserInfo, and feeds the handlers in server order: digging
	/// state, "gameOver", then "freeTurn" or "spinning". Because free turns recurse at once, every
	/// free-turn result is queued before the first animation ends.
	/// </summary>
	private void DemoSpin()
	{
		ESSlotType1Result result = null;
		if (demoFreeTurns.Count > 0)
		{
			result = demoFreeTurns[0];
			demoFreeTurns.RemoveAt(0);
		}
		else
		{
			result = demoConfig.GetRandomSpinResult();
		}

		// The jackpot grows locally with each demo spin.
		slotData.FakeUpdateJackpot();
		LoadJackpot();

		// A free turn adds to the balance its spin (or dig) has staged and not yet applied.
		double money = (slotData.serverState == "freeTurn" && cacheUserInfo != null ? cacheUserInfo.coin : slotData.myMoney) + result.winCoins;
		if (result.isWinJackPot)
		{
			money += slotData.GetJackpot();
		}
		cacheUserInfo = new UserPlayingInfo(money);

		SFSObject sfo = new SFSObject();

		// One result is rolled per won free spin and played by the recursive calls below.
		if (result.freeSpins > 0)
		{
			for (int i = 0; i < result.freeSpins; i++)
			{
				demoFreeTurns.Add(demoConfig.GetRandomSpinResult());
			}
		}

		// The digging state is set before "gameOver" so UpdateGame finds it after this result has
		// played.
		if (result.digging > 0)
		{
			sfo = new SFSObject();
			sfo.PutUtfString("gameState", "digging");
			HandleDigging(sfo);
		}

		// The payout is held for the jackpot popup, then the pool drops back to the config value.
		if (result.isWinJackPot)
		{
			moneyJackPot = slotData.GetJackpot();
			slotData.jackpots[slotData.indexBet] = demoConfig.jackpot;
			LoadJackpot();
		}

		sfo = new SFSObject();
		sfo.PutUtfString("result", JsonUtility.ToJson(result));
		HandleGameOver(sfo);

		// A dig stops the recursion here; DemoDigg continues with any queued free turns once the
		// digging is over.
		if (result.digging <= 0)
		{
			if (demoFreeTurns.Count > 0)
			{
				sfo = new SFSObject();
				sfo.PutUtfString("gameState", "freeTurn");
				HandleFreeTurn(sfo);
				DemoSpin();
			}
			else
			{
				sfo = new SFSObject();
				sfo.PutUtfString("gameState", "spinning");
				HandleSprin(sfo);
			}
		}
	}

	private void DemoDigg(string action)
	{
		SFSObject sfo = new SFSObject();

		List<string> result = new List<string>();

		// A single dig rolls one result and stores the balance plus its money; a fast dig rolls
		// one result per remaining turn, reading the count before HandleDiggingOver zeroes it, so
		// 3 turns give 3 results.
		if (action == "digging")
		{
			ESSlotType1DiggingBean item = demoConfig.GetRandomDiggResult();
			result.Add(JsonUtility.ToJson(item));
			cacheUserInfo = new UserPlayingInfo(slotData.myMoney + item.money);
		}
		else
		{
			cacheUserInfo = new UserPlayingInfo(slotData.myMoney);
			for (int i = 0; i < slotData.digging; i++)
			{
				ESSlotType1DiggingBean item = demoConfig.GetRandomDiggResult();
				result.Add(JsonUtility.ToJson(item));
				cacheUserInfo.coin += item.money;
			}
		}

		sfo.PutUtfStringArray("result", result.ToArray());
		HandleDiggingOver(sfo);

		// HandleDiggingOver has already used up the turn for a single dig, so this checks what is
		// left.
		if (slotData.digging > 0)
		{
			sfo = new SFSObject();
			sfo.PutUtfString("gameState", "digging");
			HandleDigging(sfo);
		}
		else if (demoFreeTurns.Count > 0)
		{
			sfo = new SFSObject();
			sfo.PutUtfString("gameState", "freeTurn");
			HandleFreeTurn(sfo);
			DemoSpin();
		}
		else
		{
			sfo = new SFSObject();
			sfo.PutUtfString("gameState", "spinning");
			HandleSprin(sfo);
		}
	}

	#endregion
}
