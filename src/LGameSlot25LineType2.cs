/*
 * Runs a 25-line slot machine screen over a SmartFox connection, or offline in demo mode.
 * ShowLayer calls Init, which builds a fresh slotData and connects. The connection then logs in,
 * joins a lobby room, finds the game room by group id and joins it, which loads the bet list. The
 * server's "userDidEnter" message restores jackpots, dig turns, last bet and lines, then resumes
 * digging or calls UpdateGame. A spin deducts the bet locally and sends it. The "gameOver" result
 * drives the WaitMachineFinish coroutine through reels, win popups and bonus digs, and it ends in
 * UpdateGame, which spins again in auto mode. Demo mode feeds built SFSObjects into the same
 * handlers.
 */
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LGameSlot25LineType2 : UILayerSmartfox
{
    [Header("--------------------------------------------------"), Space(40), Header("CONFIG")]
    public string _BundleName;
    /// <summary>
    /// Group id searched for the game room once the lobby room has been joined.
    /// </summary>
    public string _GroupId;
    /// <summary>
    /// The zone name is this prefix followed by the grid of the first game data entry.
    /// </summary>
    public string _ZonePrefix;
    public string _BonusName;
    public string _GameName;
    /// <summary>
    /// Seconds waited after a spin with no win, and after each bonus dig turn, before the game
    /// state is checked again.
    /// </summary>
    public float _TimeWait0Line;
    /// <summary>
    /// Seconds waited after a winning spin without a bonus before UpdateGame runs, which is also
    /// the gap before the next auto spin.
    /// </summary>
    public float _TimeWaitNextSpin;
    /// <summary>
    /// Speed factor given to the machine while slotConfig.isSieuToc is on; with it off the speed is
    /// 1.
    /// </summary>
    public float _MachineSpeedSieuToc;

    [Space(10)] public AudioClip _SoundStart;
    public AudioClip _SoundShowPopup;
    public AudioClip _SoundSpin;
    public AudioClip _SoundNormalWin;
    public AudioClip _SoundBonus;

    [Space(20), Header("PROPERTIES")]
    public XOSlotMachine _machine;

    [Space(10)]
    public UILSlotType2Bonus _bonusGame;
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
    public InputField inputChat;
    public Text txtChatContent;
    public GameObject gChatGroup;
    [Space(10)]
    public Image imgPlay;
    public Image imgAuto;
    public Image imgSound;
    [Space(10)]
    public string[] strPlays;
    public string[] strAutos;
    [Space(10)]
    public Sprite[] sprPlays;
    public Sprite[] sprAutos;
    /// <summary>
    /// sprSounds[0] is shown when sound is off and sprSounds[1] when it is on.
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
    public ESSlotType2Data slotData;

    /// <summary>
    /// Set while the join sequence runs and cleared by ClearUI. Chat is filtered against roomGame,
    /// and its variables supply jackpot updates.
    /// </summary>
    private Room roomLobby;
    private Room roomGame;

    /// <summary>
    /// Pending balance from a server user-variables update or from demo play. UpdateMyMoney applies
    /// it and clears it after win popups and dig turns, so the displayed money changes at the end
    /// of the animation rather than on arrival.
    /// </summary>
    private UserPlayingInfo cacheUserInfo;

    private bool isAuto;

    /// <summary>
    /// Jackpot amount from the "jackPot" message or from a demo spin. It is shown in the jackpot
    /// popup and then reset to 0.
    /// </summary>
    private double moneyJackPot;

    /// <summary>
    /// Handles of the running coroutines. waitMachineFinish stays non-null for as long as a spin
    /// result is being played out; HandleSprin and the auto toggle check it so they do not start
    /// UpdateGame mid-animation.
    /// </summary>
    private IEnumerator playLastResult;
    private IEnumerator waitMachineFinish;

    private ESSlotType2Result lastResult;
    /// <summary>
    /// Set to null before each dig turn. The coroutines poll it until HandleDiggingOver stores the
    /// server's dig result.
    /// </summary>
    private ESSlotType2DiggingBean diggingResult;

    /// <summary>
    /// The chat log keeps at most 20 lines, counted by countChat and joined by newlines in
    /// chatData.
    /// </summary>
    private int countChat = 0;
    private string chatData = string.Empty;

    /// <summary>
    /// Loaded lazily, once per layer instance, from a text asset on the first demo start.
    /// </summary>
    private ESSlotType2DemoConfig demoConfig;
    [HideInInspector]
    public DLocalSlotConfig slotConfig;
    /// <summary>
    /// Bet value saved when demo play starts.
    /// </summary>
    private int realBetValue;
    private bool isPlayDemo;

    /// <summary>
    /// True when the player chose DIGGING_FAST for the current dig turn. The pick popup and the dig
    /// layer are then skipped for that turn.
    /// </summary>
    private bool isDiggingFast;

    private string[] rankAllDatas;
    private string[] rankMoneyDatas;
    /// <summary>
    /// Win list from the "getInfoWinList" message. It is passed to the info layer together with the
    /// top jackpot data.
    /// </summary>
    private string[] winList;

    private string zoneName;

    /// <summary>
    /// Tell OnJoinRoomResponse which step of the join sequence it is answering: the lobby room
    /// first, then the game room.
    /// </summary>
    private bool isJoinLobby;
    private bool isJoinGame;

    /// <summary>
    /// Jackpot display multiplier from the current top-jackpot event. It is 1 when no event
    /// applies.
    /// </summary>
    private int multiXHu;

    [HideInInspector]
    public MGameData mGameData;

    /// <summary>
    /// Going to the background drops the server connection and the running animations. Resuming
    /// reconnects from scratch through Init, with no partial state kept; in demo play it starts the
    /// demo again instead.
    /// </summary>
    private void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            RemoveListener();
            SFSDisconnect();
            ClearInGameUI();
        }
        else if (isPlayDemo)
        {
            InitPlayDemo();
        }
        else
        {
            Init();
        }
    }

    public override void StartLayer()
    {
        base.StartLayer();
    }

    public override void ShowLayer()
    {
        base.ShowLayer();
        // Background music plays only when settings are not fully locked and the player has not
        // turned sound off.
        audioBackground.enabled = !Database.Instance.LockSetting().lock_all && !Database.Instance.dLocal.dLocalModel.isOffSound;
        imgSound.sprite = Database.Instance.dLocal.dLocalModel.isOffSound ? sprSounds[0] : sprSounds[1];
        // Paired with the unsubscribe in BeforeHideLayer, so web responses reach this layer only
        // while it is shown.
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
        // Teardown before hiding: music off, web and database listeners removed, and the SmartFox
        // connection dropped.
        audioBackground.enabled = false;
        WebServiceController.Instance.OnWebServiceResponse -= OnWebServiceResponse;
        RemoveListener();
        SFSDisconnect();
    }

    public override void OnLayerCloseDone()
    {
        base.OnLayerCloseDone();
        // Once the close animation ends, the game layer is removed from the layer controller.
        UILayerController.Instance.RemoveLayerGame();
    }
    public override void HideLayer()
    {
        base.HideLayer();
        // Resets demo and dig flags and stops every coroutine, including the heartbeat and any
        // spin playback, before clearing the UI and restoring the jackpot menus.
        isPlayDemo = false;
        isDiggingFast = false;
        playLastResult = null;
        waitMachineFinish = null;
        StopAllCoroutines();
        lastResult = null;
        diggingResult = null;
        ClearUI();
        MenuTopJackpot.Instance.ReShow();
        MenuTableTopJackpot.Instance.Show();
    }

    public override void DestroyLayer()
    {
        base.DestroyLayer();
        // Frees the asset bundle this game's layers were loaded from.
        AssetbundlesManager.Instance.ClearAssetBundleByKey(_BundleName);
    }

    protected override void AddListener()
    {
        base.AddListener();
        // ConnectServer adds listeners on each connection and every disconnect path removes them
        // first, which keeps the database subscription to a single handler.
        Database.Instance.OnUserUpdateEvent += OnUserUpdateEvent;
    }

    protected override void RemoveListener()
    {
        base.RemoveListener();
        Database.Instance.OnUserUpdateEvent -= OnUserUpdateEvent;
    }

    public override void Close()
    {
        // The listener and the connection are dropped before the base close runs.
        RemoveListener();
        SFSDisconnect();
        base.Close();
    }

    public void ButtonPlayDemoClickListener()
    {
        // Toggles demo play. Entering drops the server connection and any running animation;
        // leaving restarts the real connection through Init.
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
            // Remembers the real bet value before InitPlayDemo moves the bet index to the demo
            // bet.
            realBetValue = slotData.GetCurrentBet();

            InitPlayDemo();
        }
        else
        {
            // Stops demo coroutines and discards the cached demo balance, so it cannot overwrite
            // the real money after reconnecting.
            playLastResult = null;
            waitMachineFinish = null;
            StopAllCoroutines();
            lastResult = null;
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
        UILayerController.Instance.ShowLayer(UILayerKey.LSlotInfoType2, _BundleName, (layer) =>
        {
            ((LSlotInfoType2)layer).InitHelp();
        });
    }

    public void ButtonSoundClickListener()
    {
        Database.Instance.SaveMusic(!Database.Instance.dLocal.dLocalModel.isOffSound);
        imgSound.sprite = Database.Instance.dLocal.dLocalModel.isOffSound ? sprSounds[0] : sprSounds[1];
        audioBackground.enabled = !Database.Instance.LockSetting().lock_all && !Database.Instance.dLocal.dLocalModel.isOffSound;
    }

    public void ButtonBackClickListener()
    {
        // Asks for confirmation; LeaveRoomListener closes the connection and the layer only when
        // the player confirms.
        LPopup.OpenPopupOutRoom(LeaveRoomListener);
    }

    public void ButtonHistoryClickListener()
    {
        UILayerController.Instance.ShowLoading();
        // Requests page 1 with 10 entries. The loading overlay stays until OnWebServiceResponse
        // handles GetLogSlot.
        SendRequest.SendGetLogSlot(Database.Instance.currentGame, 1, 10);
    }

    public void ButtonRankClickListener()
    {
        UILayerController.Instance.ShowLoading();
        // Starts a two-step fetch. HandleGetInfoWinList stores the win list and requests the top
        // jackpot over the web service. The GetTopJackpotSlot response hides the loading overlay
        // and shows both in the info layer.
        SFSSendRoomExtensionRequest("getInfoWinList", null);
    }

    public void ButtonCloseChatClickListener()
    {
        gChatGroup.SetActive(false);
    }

    public void ButtonChatClickListener()
    {
        inputChat.text = string.Empty;
        // Opening or closing the chat panel always clears the input box.
        gChatGroup.SetActive(!gChatGroup.activeSelf);
    }

    public void ButtonSendClickListener()
    {
        // Empty or whitespace-only input is not sent, but the box is still cleared. The sent text
        // is trimmed, so "  hi " goes out as "hi".
        if (string.IsNullOrEmpty(inputChat.text))
            return;
        string msg = inputChat.text;
        inputChat.text = string.Empty;
        if (msg.Trim().Length > 0)
        {
            SFSSendChatInGameRequest(msg.Trim(), Database.Instance.UserInfo().username, Database.Instance.UserInfo().displayName);
        }
    }

    public void ButtonLineClickListener()
    {
        // Stops the win replay and clears item highlights before the line selector opens.
        // OnSelectLine and OnSelectLineClose handle the result.
        StopAnimLastResult();
        ShowLineSelected(-1);
        _machine.HideItemWin();
        UILayerController.Instance.ShowLayer(UILayerKey.LSlotSelectLineType1, _BundleName, (layer) =>
        {
            ((LSlotSelectLineType1)layer).Init(slotData.lines, OnSelectLine, OnSelectLineClose);
        });
    }

    public void ButtonSieuTocClickListener()
    {
        // The speed setting is saved to local data at once and applied to the machine by
        // LoadSieuToc.
        slotConfig.isSieuToc = !slotConfig.isSieuToc;
        Database.Instance.SaveLocalData();
        LoadSieuToc();
    }

    public void ButtonAutoSpinClickListener()
    {
        // Auto spin can be toggled only when at least one line is selected; otherwise a notice is
        // shown.
        if (slotData.lines.Count > 0)
        {
            isAuto = !isAuto;

            if (imgAuto != null)
            {
                // Sprite index 2 means auto on and 0 means auto off; the pressed state uses 3 and
                // 1.
                imgAuto.sprite = isAuto ? sprAutos[2] : sprAutos[0];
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
                txtButtonAuto.text = strAutos[isAuto ? 1 : 0];
            }
            
            // When auto is turned on with no spin animation running, UpdateGame starts the first
            // spin right away. If a spin is still playing, the UpdateGame at the end of
            // WaitMachineFinish continues the auto cycle instead. Turning auto off needs no call,
            // because that same UpdateGame then enables the buttons.
            if (isAuto)
            {
                if (waitMachineFinish == null)
                {
                    UpdateGame();
                }
            }
        }
        else
        {
            ShowNotify("XIN VUI LÒNG CHỌN DÒNG CƯỢC");
        }
    }

    public void ButtonSpinClickListener()
    {
        // Not enough money for the total bet. In auto mode the toggle turns auto off, and
        // UpdateGame then re-enables manual play because isAuto is now false.
        if (slotData.myMoney < slotData.GetTotalBet())
        {
            LPopup.OpenPopupKhongDuTien();
            if (isAuto)
            {
                ButtonAutoSpinClickListener();
                UpdateGame();
            }
        }
        else
        {
            if (slotData.lines.Count > 0)
            {
                AudioController.Instance.PlayAudio(_SoundStart);
                // The bet is deducted locally before the server answers; the server balance
                // arrives later through cacheUserInfo. For example, 10000 with a total bet of 2500
                // shows 7500 during the spin.
                slotData.myMoney -= slotData.GetTotalBet();
                LoadMyMoney();
                if (isPlayDemo)
                {
                    DemoSpin();
                }
                else
                {
                    // Buttons stay disabled until UpdateGame enables them after the result
                    // animation, or until HandleGameOver receives an empty result.
                    DisableButton();
                    SFSSendSlotBetRequest(slotData.GetCurrentBet(), slotData.lines);
                }
            }
            else
            {
                ShowNotify("XIN VUI LÒNG CHỌN DÒNG CƯỢC");
            }
        }
    }

    public void ButtonBetNextClickListener()
    {
        // No bounds check here. LoadBetType disables the back and next buttons at the ends of the
        // bet list, or wraps the index to 0 when there is no back button.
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

    public void OnInputChatDone()
    {
        ButtonSendClickListener();
    }

    public void ButtonSpinTestClickListener(int sudo)
    {
        // Sends a test bet with the extra sudo argument. Unlike a normal spin, it does not check
        // or deduct money and does not disable buttons.
        SFSSendSlotBetTestRequest(slotData.GetCurrentBet(), slotData.lines, sudo);
    }

    private void OnWebServiceResponse(WebServiceCode.Code code, WebServiceStatus.Status status, string data, string baseData)
    {
        // Handles three web service answers: top jackpot for the rank page, spin history, and the
        // top jackpot list that drives the event multiplier.
        switch (code)
        {
            case WebServiceCode.Code.GetTopJackpotSlot:
                UILayerController.Instance.HideLoading();
                if (status == WebServiceStatus.Status.OK)
                {
                    ESSlotType1TopJackpot top = JsonUtility.FromJson<ESSlotType1TopJackpot>(baseData);
                    // An open info layer is paged with the new data; otherwise a new one is
                    // opened. For the rank page it also receives winList from
                    // HandleGetInfoWinList.
                    LSlotInfoType2 lInfo = UILayerController.Instance.GetLayer<LSlotInfoType2>();
                    if (lInfo == null)
                    {
                        UILayerController.Instance.ShowLayer(UILayerKey.LSlotInfoType2, _BundleName, (layer) =>
                        {
                            ((LSlotInfoType2)layer).InitRank(top, winList);
                        });
                    }
                    else
                    {
                        lInfo.ShowJackpotPageData(top);
                    }
                }
                break;
            case WebServiceCode.Code.GetLogSlot:
                UILayerController.Instance.HideLoading();
                if (status == WebServiceStatus.Status.OK)
                {
                    ESSlotType1Log logData = JsonUtility.FromJson<ESSlotType1Log>(baseData);
                    LSlotInfoType2 lInfo = UILayerController.Instance.GetLayer<LSlotInfoType2>();
                    if (lInfo == null)
                    {
                        UILayerController.Instance.ShowLayer(UILayerKey.LSlotInfoType2, _BundleName, (layer) =>
                        {
                            ((LSlotInfoType2)layer).InitHistory(logData);
                        });
                    }
                    else
                    {
                        lInfo.ShowHistoryPageData(logData);
                    }
                }
                break;
            case WebServiceCode.Code.GetTopJackpot:
                if (status == WebServiceStatus.Status.OK)
                {
                    // A refreshed top jackpot list may change the event multiplier for the current
                    // bet, so LoadEvent runs again. This code does not hide a loading overlay.
                    LoadEvent();
                }
                break;
        }
    }

    protected override void OnUserFindResult(BaseEvent resData)
    {
        // Only logs the users that were found; no game state changes.
        UILayerController.Instance.HideLoading();
        List<User> users = new List<User>();
        if (resData.Params.Contains("users"))
        {
            users = (List<User>)resData.Params["users"];
        }

        Debug.LogError("USER COUNT " + users.Count);
        foreach (User user in users)
        {
            XODebug.LogError("UserName " + user.Name);
        }
    }

    protected override void OnConnectionResponse(BaseEvent resData)
    {
        if ((bool)resData.Params["success"])
        {
            // Connected: the next room join is marked as the lobby join, and the login is sent
            // with the user's uid and session into zoneName.
            isJoinLobby = true;
            isJoinGame = false;
            SFSSendLoginRequest(Database.Instance.UserInfo().uid, Database.Instance.UserInfo().session_id, zoneName);
        }
        else
        {
            UILayerController.Instance.HideLoading();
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
        // First join, the lobby: look up the game room by group id. Second join, the game room:
        // read its bet list.
        if (isJoinLobby)
        {
            roomLobby = (Room)resData.Params["room"];
            SFSFindGameRequestByGroupId(_GroupId);
        }
        else if (isJoinGame)
        {
            UILayerController.Instance.HideLoading();
            roomGame = (Room)resData.Params["room"];
            SFSObject roomDetails = (SFSObject)roomGame.GetVariable("roomDetails").GetSFSObjectValue();
            XODebug.LogWarning("roomDetails: " + roomDetails.GetDump());
            // listBet arrives as strings and is parsed to ints; for example ["100","1000","10000"]
            // becomes bets [100, 1000, 10000]. int.Parse throws on a non-numeric entry.
            string[] listBet = roomDetails.GetUtfStringArray("listBet");
            slotData.bets = new List<int>();
            foreach (string bet in listBet)
            {
                slotData.bets.Add(int.Parse(bet));
            }
            // Three jackpot slots start at 0 until "userDidEnter" or a room variable update fills
            // them.
            slotData.jackpots = new List<double>
            {
                0, 0, 0
            };
        }
    }

    protected override void OnJoinRoomErrorResponse(BaseEvent resData)
    {
        UILayerController.Instance.HideLoading();
        LPopup.OpenPopupConnectionError(CloseConnection);
    }

    protected override void OnRoomFindResponse(BaseEvent resData)
    {
        // An answer without a rooms list, or with an empty one, counts as an error. Otherwise the
        // first room found is joined and the flags switch to the game-room step.
        bool isError = true;
        if (resData.Params.Contains("rooms"))
        {
            List<Room> rooms = (List<Room>)resData.Params["rooms"];
            if (rooms != null && rooms.Count > 0)
            {
                isError = false;
                isJoinLobby = false;
                isJoinGame = true;
                SFSJoinRoomRequest(rooms[0].Id, roomLobby.Id, string.Empty);
            }
        }
        if (isError)
        {
            UILayerController.Instance.HideLoading();
            LPopup.OpenPopupConnectionError(CloseConnection);
        }
    }

    protected override void OnExtensionResponse(BaseEvent resData)
    {
        SFSObject sfso = (SFSObject)resData.Params["params"];
        string command = sfso.GetUtfString("command");

        // A message with success set to false shows its description, if any, and is not
        // dispatched. Messages without a success key are dispatched normally.
        if (sfso.ContainsKey("success"))
        {
            bool isSuccess = sfso.GetBool("success");
            if (!isSuccess)
            {
                string description = sfso.GetUtfString("description");
                if (!string.IsNullOrEmpty(description))
                    NotifyController.Instance.Init(description, NotifyController.TypeNotify.Error);

                return;
            }
        }

        // Commands not listed here are ignored.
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
        Room roomMessage = (Room)resData.Params["room"];
        // Public messages from any room other than the joined game room, compared by both name and
        // id, are dropped.
        if (!roomMessage.Name.Equals(roomGame.Name) || roomMessage.Id != roomGame.Id)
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
        // Only updates for the local user are used. They become cacheUserInfo, to be applied after
        // the current animation, and are passed to the database.
        if (!resData.Params.Contains("user"))
        {
            return;
        }

        SFSUser user = (SFSUser)resData.Params["user"];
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
            // Reacts only when gameInfo changed and the room holds it. The jackpot list is rebuilt
            // when its length differs from the server array; then each string is parsed, for
            // example three strings become three doubles.
            if (changedVars.Contains("gameInfo") && roomGame.ContainsVariable("gameInfo"))
            {
                SFSObject gameInfo = (SFSObject)roomGame.GetVariable("gameInfo").GetSFSObjectValue();
                if (gameInfo.ContainsKey("jackPot"))
                {
                    string[] jackPots = gameInfo.GetUtfStringArray("jackPot");
                    if (slotData.jackpots == null || slotData.jackpots.Count != jackPots.Length)
                    {
                        slotData.jackpots = new List<double>();
                        for (int i = 0; i < jackPots.Length; i++)
                        {
                            slotData.jackpots.Add(0);
                        }
                    }
                    for (int i = 0; i < jackPots.Length; i++)
                    {
                        slotData.jackpots[i] = double.Parse(jackPots[i]);
                    }
                    LoadJackpot();
                }
            }
        }
    }

    public void OnUserUpdateEvent(UserPlayingInfo newInfo)
    {
        // An update equal to cacheUserInfo is skipped, so a balance held back for the end of a
        // spin is not shown early. Any other update overwrites the money display at once.
        if (cacheUserInfo == null || !newInfo.Equals(cacheUserInfo))
        {
            slotData.myMoney = newInfo.coin;
            LoadMyMoney();
        }
    }

    private void CloseConnection(bool isOk)
    {
        // Acts only when the popup returns true; otherwise the layer stays open with its current
        // state.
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
            // An open dig layer is closed before the connection and the game layer go.
            LSlotDaoVangType2 lDaoVang = UILayerController.Instance.GetLayer<LSlotDaoVangType2>();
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
            // Hands this layer to RunSlotBackground before disconnecting and closing it.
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
        // The selector's list replaces the current lines. The total bet display is then recomputed
        // from the new count.
        slotData.lines = lines;
        LoadLineSelected();
        ShowLineSelected(-1);
    }

    public void OnSelectLineClose()
    {
        // After the selector closes, the selected lines are shown for 2 seconds and the last
        // result's win replay restarts.
        ShowLineSelected(2f);
        StartAnimLastResult();
    }

    public void Init()
    {
        // The local slot config is keyed by the gid of the first game data entry. It must be
        // loaded before ClearUI, because ClearUI calls LoadSieuToc, which reads slotConfig.
        mGameData = Database.Instance.gameData;
        slotConfig = Database.Instance.dLocal.GetSlotConfig(mGameData.datas[0].gid);
        ClearUI();
        // When all settings are locked, the hidden button group is turned off and the purchase
        // button is shown instead.
        if (gButtonHide != null && Database.Instance.LockSetting().lock_all)
        {
            gButtonHide.SetActive(false);

            if (gButtonPurchase != null)
            {
                gButtonPurchase.SetActive(true);
            }
        }

        // Each connection starts from new data: state "waiting", money and uid taken from the
        // stored user info.
        slotData = new ESSlotType2Data();
        slotData.gameState = "waiting";
        slotData.myMoney = Database.Instance.UserInfo().coin;
        slotData.username = Database.Instance.UserInfo().uid;
        ConnectServer();
    }

    private void ConnectServer()
    {
        // The loading overlay stays until the game room is joined or an error popup closes it.
        UILayerController.Instance.ShowLoading();
        SFSCreateServer();
        AddListener();
        // For example, a prefix "Z" and grid 2 give the zone "Z2".
        zoneName = _ZonePrefix + mGameData.datas[0].grid;
        SFSInit(Common.ConvertHostString(mGameData.datas[0].host),
            mGameData.datas[0].port, zoneName);
    }

    private void FirstShowData()
    {
        // Applies any cached balance first. Then lines, money, bet, event and jackpot are drawn,
        // and the heartbeat coroutine starts; StopAllCoroutines stops it.
        UpdateMyMoney();
        LoadLineSelected();
        LoadMyMoney();
        LoadBetType();
        LoadJackpot();
        StartCoroutine(SendHeartBeat());
    }

    private void LoadBetType()
    {
        // Two button layouts. With a back button, back and next are disabled at the list ends, so
        // with 3 bets index 2 disables next. Without one, stepping past the end wraps to 0, so
        // next cycles 0, 1, 2, 0.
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
        xoTxtTotalBet.UpdateNumber((float)slotData.GetTotalBet());
        
        // The event is refreshed first because it sets multiXHu, which LoadJackpot multiplies into
        // the shown jackpot.
        LoadEvent();
        LoadJackpot();
    }

    private void LoadLineSelected()
    {
        // The total bet is recomputed because it depends on how many lines are selected.
        txtLinePicked.text = slotData.GetNumberLineSelected().ToString();
        xoTxtTotalBet.UpdateNumber((float)slotData.GetTotalBet());
    }

    private void LoadSieuToc()
    {
        btSieuToc.SetupAll(slotConfig.isSieuToc);
        _machine.SetSpeed(slotConfig.isSieuToc ? _MachineSpeedSieuToc : 1f);
    }

    private void UpdateMyMoney()
    {
        // Applies the pending balance once and clears it, so a later call does nothing until a new
        // update is cached.
        if (cacheUserInfo != null)
        {
            slotData.myMoney = cacheUserInfo.coin;
            cacheUserInfo = null;
            LoadMyMoney();
        }
    }

    private void LoadMyMoney()
    {
        xoTxtMoney.UpdateNumber((float)slotData.myMoney);
    }

    private void LoadJackpot()
    {
        // For example, a jackpot of 1,000,000 during an x2 event is shown as 2,000,000.
        xoTxtHu.UpdateNumber(slotData.GetJackpot() * multiXHu);
    }

    private void ShowNotify(string str)
    {
        txtNotify.text = str;
        gNotify.SetActive(true);
    }

    private void ShowLineSelected(float timeHide)
    {
        _machine.ShowLineSelected(slotData.lines, timeHide);
    }

    private void AddChat(string name, string content)
    {
        // The first 20 messages only raise the count. After that, each new message removes the
        // oldest line by cutting chatData after its first newline, which keeps 20 lines.
        if (countChat < 20)
        {
            countChat++;
        }
        else
        {
            chatData = chatData.Substring(chatData.IndexOf("\n") + 1);
        }
        if (countChat > 1)
        {
            // A newline goes before every entry except the first.
            chatData += "\n";
        }
        // The name "admin" is coloured red and every other name green; the content follows
        // uncoloured.
        chatData += Common.FillColorString(name + ": ", name.Equals("admin") ? Common.HEX_RED_LIGHT : Common.HEX_GREEN_LIGHT) + content;
    }

    public void LoadEvent()
    {
        WSTopJackpot top = MenuTopJackpot.Instance.top;
        // Looks up the top-jackpot entry for the slots category, this game's gid and the current
        // bet. Only a multiple above 1 shows the event icon, and the sprite is reloaded only when
        // the icon was hidden or the multiple changed.
        if (!isPlayDemo && top != null && top.data != null)
        {
            List<WSTopJackpotItem> jackpotItems = top.GetDataByIdGame((int)ESCategory.Slots, mGameData.datas[0].gid);
            WSTopJackpotItem jackpotItem = jackpotItems.FirstOrDefault(a => a.RoomBet == slotData.GetCurrentBet());
            if (jackpotItem != null && jackpotItem.Multiple > 1)
            {
                if (!gEventXHu.activeSelf || multiXHu != jackpotItem.Multiple)
                {
                    multiXHu = jackpotItem.Multiple;
                    gEventXHu.SetActive(true);
                    imgEventXHu.sprite = SpriteController.Instance.GetSpriteIconXHu(multiXHu);
                }

                return;
            }
        }
        // Demo play, missing data, no matching bet or a multiple of 1 or less all clear the event.
        multiXHu = 1;
        gEventXHu.SetActive(false);
    }

    private void ClearInGameUI()
    {
        // Nulls the handles before StopAllCoroutines, so the later Stop helpers in ClearUI find
        // nothing to stop. This also stops the heartbeat.
        playLastResult = null;
        waitMachineFinish = null;
        StopAllCoroutines();
        lastResult = null;
        ClearUI();
    }

    private void ClearUI()
    {
        // Running playback is stopped first, so it cannot redraw lines or popups after the reset
        // below.
        StopAnimLastResult();
        StopWaitMachineFinish();

        LoadSieuToc();
        gEventXHu.SetActive(false);
        multiXHu = 1;

        // Auto is always switched off, and the auto button is returned to its off sprites and
        // text.
        isAuto = false;

        isDiggingFast = false;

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

        if (_bonusGame.gameObject.activeSelf)
        {
            _bonusGame.HideBonus();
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

        _machine.ClearUI();
        // Buttons stay disabled until UpdateGame sees the "spinning" state.
        DisableButton();
        xoTxtWin.SetNumber(0);
        _machine.EnableLineWinTrigger();
        gChatGroup.SetActive(false);

        // Room references are dropped, and every game popup layer still open is closed.
        roomLobby = null;
        roomGame = null;

        LSlotPopupType2 lPopup = UILayerController.Instance.GetLayer<LSlotPopupType2>();
        if (lPopup != null)
        {
            lPopup.Close();
        }

        LSlotDaoVangType2 lDaoVang = UILayerController.Instance.GetLayer<LSlotDaoVangType2>();
        if (lDaoVang != null)
        {
            lDaoVang.Close();
        }

        LSlotWinType1 lWin = UILayerController.Instance.GetLayer<LSlotWinType1>();
        if (lWin != null)
        {
            lWin.Close();
        }

        LSlotInfoType2 lInfo = UILayerController.Instance.GetLayer<LSlotInfoType2>();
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
        // During a spin the auto button stays usable only while auto is on, so the player can stop
        // auto mid-spin. Chat and rank follow demo mode, not the spin.
        btAutoSpin.XOInteractable = isAuto;
        btSpin.XOInteractable = false;
        btPlay.XOInteractable = false;
        btChat.XOInteractable = !isPlayDemo;
        btRank.XOInteractable = !isPlayDemo;
    }

    private void EnableButton()
    {
        if (btBet != null)
        {
            btBet.XOInteractable = true;
        }
        // Line and bet stepping are locked while auto or demo play is on. In the single-button
        // layout, next is always enabled because LoadBetType wraps it.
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

    private void HandleUserDidEnter(SFSObject sfo)
    {
        XODebug.Log(sfo.GetDump(), Common.HEX_YELLOW);

        if (sfo.ContainsKey("jackPot"))
        {
            // Same resize-and-parse step as in OnRoomVariablesUpdateEvent.
            string[] jackPots = sfo.GetUtfStringArray("jackPot");
            if (slotData.jackpots == null || slotData.jackpots.Count != jackPots.Length)
            {
                slotData.jackpots = new List<double>();
                for (int i = 0; i < jackPots.Length; i++)
                {
                    slotData.jackpots.Add(0);
                }
            }
            for (int i = 0; i < jackPots.Length; i++)
            {
                slotData.jackpots[i] = double.Parse(jackPots[i]);
            }
            LoadJackpot();
        }

        if (sfo.ContainsKey("userInfo"))
        {
            ISFSObject userInfo = sfo.GetSFSObject("userInfo");
            // The remaining dig turns arrive as a string; a missing key means no turns are
            // pending.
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

            // Restores the previous session's bet, found by its value in the bet list, and its
            // lines.
            if (userInfo.ContainsKey("lastBet") && !userInfo.IsNull("lastBet"))
            {
                ISFSObject lastBet = userInfo.GetSFSObject("lastBet");
                if (lastBet != null)
                {
                    if (lastBet.ContainsKey("money"))
                    {
                        int money = int.Parse(lastBet.GetUtfString("money"));
                        slotData.indexBet = slotData.bets.IndexOf(money);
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

        // The restored data is drawn first. A session that left the server in the "digging" state
        // resumes its dig turns; any other state goes through UpdateGame.
        FirstShowData();

        if (slotData.serverState == "digging")
        {
            PlayDigging();
        }
        else
        {
            UpdateGame();
        }
    }

    private void HandleSprin(SFSObject sfo)
    {
        slotData.serverState = sfo.GetUtfString("gameState");
        // Only records the state while a spin animation is playing. WaitMachineFinish calls
        // UpdateGame at its end and then acts on the state.
        if (waitMachineFinish == null)
        {
            UpdateGame();
        }
    }
    private void HandleDigging(SFSObject sfo)
    {
        // Records the state only. Dig turns are driven by the coroutines, not by this message.
        slotData.serverState = sfo.GetUtfString("gameState");
    }
    private void HandleDiggingOver(SFSObject sfo)
    {
        string response = string.Empty;
        if (sfo.ContainsKey("result"))
        {
            response = sfo.GetUtfString("result");
        }
        // An empty result shows an error. If the bonus panel is open, its items are re-enabled so
        // the player can pick again; otherwise the dig request is resent.
        if (string.IsNullOrEmpty(response))
        {
            LPopup.OpenPopup("Lỗi", "Mở lỗi! Xin vui lòng thử lại", true);
            if (_bonusGame.gameObject.activeSelf)
            {
                _bonusGame.EnableItem();
            }
            else
            {
                SFSSendSlotDiggActionRequest("digging");
            }
        }
        else
        {
            ESSlotType2DiggingResult result = JsonUtility.FromJson<ESSlotType2DiggingResult>(response);
            // One turn is used, for example digging 3 becomes 2. Setting diggingResult releases
            // the coroutine waiting on it.
            slotData.digging--;
            diggingResult = result.diggingBean;
        }
    }

    private void HandleGameOver(SFSObject sfo)
    {
        string response = string.Empty;
        if (sfo.ContainsKey("result"))
        {
            response = sfo.GetUtfString("result");
        }
        // An empty result shows an error. Buttons come back only while gameState is "waiting", the
        // value Init sets.
        if (string.IsNullOrEmpty(response))
        {
            LPopup.OpenPopup("Lỗi", "Quay lỗi! Xin vui lòng thử lại", true);
            if (slotData.gameState == "waiting")
            {
                EnableButton();
            }
        }
        else
        {
            lastResult = JsonUtility.FromJson<ESSlotType2Result>(response);
            // The result's dig count replaces slotData.digging before the animation starts, and it
            // controls the bonus loop.
            slotData.digging = lastResult.digging;
            PlaySlotMachine();
        }
    }

    private void HandleJackPot(SFSObject sfo)
    {
        string money = sfo.GetUtfString("moneyAdd");
        // Held until the jackpot popup in WaitMachineFinish shows it.
        moneyJackPot = double.Parse(money);
    }

    private void HandleGetInfoWinList(SFSObject sfo)
    {
        if (sfo.ContainsKey("infoWinList"))
        {
            winList = sfo.GetUtfStringArray("infoWinList");
        }
        else
        {
            // With no list, an empty array is stored so the info layer still gets a value. The top
            // jackpot request follows either way.
            winList = new string[0];
        }
        SendRequest.SendGetTopJackpotSlot(Database.Instance.currentGame, 1, 10);
    }

    private void HandleChat(SFSObject sfo)
    {
        AddChat(sfo.GetUtfString("displayName"), sfo.GetUtfString("content"));
        txtChatContent.text = chatData;
    }

    private void UpdateGame()
    {
        gNotify.SetActive(false);
        // Only the "spinning" state acts. Without auto, the last result replays and the buttons
        // are enabled; with auto, the next spin starts at once. Any other state leaves the buttons
        // as they are.
        switch (slotData.serverState)
        {
            case "spinning":
                if (!isAuto)
                {
                    StartAnimLastResult();
                    _machine.EnableLineWinTrigger();
                    EnableButton();
                }
                else
                {
                    ButtonSpinClickListener();
                }
                break;
        }
    }

    private void PlaySlotMachine()
    {
        // Clears the previous result's display and disables line-trigger and buttons. The stored
        // handle marks the spin as running until the coroutine clears it.
        StopAnimLastResult();
        xoTxtWin.UpdateNumber(0);
        gWinText.SetActive(false);
        _machine.HideLineWin();
        _machine.HideItemWin();
        _machine.DisableLineWinTrigger();
        DisableButton();

        waitMachineFinish = WaitMachineFinish(lastResult);
        StartCoroutine(waitMachineFinish);
    }

    private void PlayDigging()
    {
        DisableButton();
        StartCoroutine(WaitBonusGameFinish());
    }

    private IEnumerator WaitMachineFinish(ESSlotType2Result result)
    {
        // Result symbols are 1-based and the machine takes 0-based ids, so [3, 1, 5] becomes [2,
        // 0, 4]. The spin sound starts 0.5 seconds after the reels do.
        List<int> slotFakes = new List<int>();
        for (int i = 0; i < result.slots.Count; i++)
        {
            slotFakes.Add(result.slots[i] - 1);
        }
        _machine.StartMachineLeftToRight(slotFakes);
        yield return new WaitForSeconds(0.5f);
        AudioController.Instance.PlayAudio(_SoundSpin);
        yield return new WaitUntil(() => !_machine.isRunning);

        // IsWinSpecial() is used to gate the win display, but the popup below tests the
        // isWinSpecial field. The two can differ.
        if (result.IsWinSpecial() || (result.payLines != null && result.payLines.Count > 0))
        {
            List<int> winLines = new List<int>();
            List<int> itemWins = new List<int>();
            foreach (ESSlotType2ResultLine payLine in result.payLines)
            {
                winLines.Add(payLine.line);
                itemWins.AddRange(payLine.matched);
            }
            if (result.IsWinSpecial())
            {
                itemWins.AddRange(result.specialLine.matched);
            }
            itemWins = itemWins.Distinct().ToList();
            _machine.ShowLineAndItemWin(winLines, itemWins);
            gEffectCoin.SetActive(true);
            AudioController.Instance.PlayAudio(_SoundNormalWin);

            if (result.isWinSpecial)
            {
                LSlotWinType1 lWin = null;
                // The layer arrives through a callback, so the coroutine waits until it is set and
                // then waits for the popup's close callback.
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
                // When both a big win and a jackpot happen, a 0.5-second gap separates the two
                // popups.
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
            // The server balance cached during the spin is shown only now, after the popups.
            UpdateMyMoney();
            xoTxtWin.UpdateNumber((float)result.winCoins);
            if (result.winCoins > 0)
            {
                txtWinMoney.text = Common.ConvertStringMoney(result.winCoins);
                gWinText.SetActive(true);
            }

            yield return new WaitForSeconds(1.5f);

            if (result.IsWinBonus())
            {
                // One pass per remaining dig turn. The panel opens with result.matchDigging and
                // waits for HandleDiggingOver to supply a result. After the item opens, it waits
                // for the panel to hide. A choice made through OnPopupActionResult during the wait
                // also counts, since isDiggingFast is cleared only at the top of each pass.
                while (slotData.digging > 0)
                {
                    diggingResult = null;
                    isDiggingFast = false;
                    AudioController.Instance.PlayAudio(_SoundBonus);
                    gWinText.SetActive(false);
                    _bonusGame.ShowBonus(result.matchDigging);
                    yield return new WaitUntil(() => diggingResult != null);
                    _bonusGame.OpenItem(diggingResult);
                    yield return new WaitUntil(() => _bonusGame.gameObject.activeSelf == false);
                    if (!isDiggingFast)
                    {
                        LSlotPopupType2 lPopup = null;
                        UILayerController.Instance.ShowLayer(UILayerKey.LSlotPopupType2, _BundleName, (layer) =>
                        {
                            lPopup = (LSlotPopupType2)layer;
                        });
                        yield return new WaitUntil(() => lPopup != null);
                        // The pick popup can switch this turn to fast mode, which skips the dig
                        // layer below.
                        lPopup.InitBonusGame(diggingResult.pickme, (action) =>
                        {
                            lPopup = null;
                            if (action == SlotType2Action.DIGGING_FAST)
                            {
                                isDiggingFast = true;
                            }
                        });
                        yield return new WaitUntil(() => lPopup == null);

                        if (!isDiggingFast)
                        {
                            LSlotDaoVangType2 lDaoVang = null;
                            UILayerController.Instance.ShowLayer(UILayerKey.LSlotDaoVangType2, _BundleName, (layer) =>
                            {
                                lDaoVang = (LSlotDaoVangType2)layer;
                            });
                            yield return new WaitUntil(() => lDaoVang != null);
                            lDaoVang.Init(slotData.GetCurrentBet(), diggingResult, () =>
                            {
                                lDaoVang = null;
                            });
                            yield return new WaitUntil(() => lDaoVang == null);
                        }
                    }
                    if (result.winCoins > 0)
                    {
                        gWinText.SetActive(true);
                    }

                    LSlotPopupType2 lFinishPopup = null;
                    UILayerController.Instance.ShowLayer(UILayerKey.LSlotPopupType2, _BundleName, (layer) =>
                    {
                        lFinishPopup = (LSlotPopupType2)layer;
                    });
                    yield return new WaitUntil(() => lFinishPopup != null);

                    // The finish popup shows the dig total times the current bet; for example, a
                    // total of 5 at bet 1000 shows 5000.
                    lFinishPopup.InitFinish(diggingResult.total * slotData.GetCurrentBet(), (action) =>
                    {
                        lFinishPopup = null;
                    });
                    yield return new WaitUntil(() => lFinishPopup == null);
                    yield return new WaitForSeconds(_TimeWait0Line);
                    UpdateMyMoney();
                }
                // The handle is cleared before UpdateGame, so a HandleSprin arriving later runs
                // UpdateGame itself.
                waitMachineFinish = null;
                UpdateGame();
            }
            else
            {
                yield return new WaitForSeconds(_TimeWaitNextSpin);
                waitMachineFinish = null;
                UpdateGame();
            }
        }
        else
        {
            yield return new WaitForSeconds(_TimeWait0Line);
            waitMachineFinish = null;
            UpdateGame();
        }
    }

    private IEnumerator WaitBonusGameFinish()
    {
        // Resume path after reconnecting in the "digging" state. No bonus panel is shown: each
        // turn sends its own dig request, then runs the same popups as the spin path. The handle
        // waitMachineFinish stays null here.
        while (slotData.digging > 0)
        {
            diggingResult = null;
            isDiggingFast = false;
            SFSSendSlotDiggActionRequest("digging");
            yield return new WaitUntil(() => diggingResult != null);
            AudioController.Instance.PlayAudio(_SoundBonus);

            LSlotPopupType2 lPopup = null;
            UILayerController.Instance.ShowLayer(UILayerKey.LSlotPopupType2, _BundleName, (layer) =>
            {
                lPopup = (LSlotPopupType2)layer;
            });
            yield return new WaitUntil(() => lPopup != null);

            isDiggingFast = false;
            lPopup.InitBonusGame(diggingResult.pickme, (action) =>
            {
                lPopup = null;
                if (action == SlotType2Action.DIGGING_FAST)
                {
                    isDiggingFast = true;
                }
            });
            yield return new WaitUntil(() => lPopup == null);
            if (!isDiggingFast)
            {
                LSlotDaoVangType2 lDaoVang = null;
                UILayerController.Instance.ShowLayer(UILayerKey.LSlotDaoVangType2, _BundleName, (layer) =>
                {
                    lDaoVang = (LSlotDaoVangType2)layer;
                });
                yield return new WaitUntil(() => lDaoVang != null);
                lDaoVang.Init(slotData.GetCurrentBet(), diggingResult, () =>
                {
                    lDaoVang = null;
                });
                yield return new WaitUntil(() => lDaoVang == null);
            }

            LSlotPopupType2 lFinishPopup = null;
            UILayerController.Instance.ShowLayer(UILayerKey.LSlotPopupType2, _BundleName, (layer) =>
            {
                lFinishPopup = (LSlotPopupType2)layer;
            });
            yield return new WaitUntil(() => lFinishPopup != null);

            lFinishPopup.InitFinish(diggingResult.total * slotData.GetCurrentBet(), (action) =>
            {
                lFinishPopup = null;
            });
            yield return new WaitUntil(() => lFinishPopup == null);

            yield return new WaitForSeconds(_TimeWait0Line);
            UpdateMyMoney();
        }
        // With no turns left, the state sent by the server, usually "spinning", decides what
        // UpdateGame does.
        UpdateGame();
    }

    private void StopWaitMachineFinish()
    {
        if (waitMachineFinish != null)
        {
            StopCoroutine(waitMachineFinish);
            waitMachineFinish = null;
        }
    }

    private void StartAnimLastResult()
    {
        StopAnimLastResult();
        if (lastResult != null)
        {
            // Replays only results that had pay lines or a special win; any earlier replay is
            // stopped first.
            if (lastResult.payLines.Count > 0 || lastResult.IsWinSpecial())
            {
                playLastResult = PlayLastSpinResult(lastResult);
                StartCoroutine(playLastResult);
            }
        }
    }

    private void StopAnimLastResult()
    {
        if (playLastResult != null)
        {
            StopCoroutine(playLastResult);
            playLastResult = null;
        }
    }

    private IEnumerator PlayLastSpinResult(ESSlotType2Result result)
    {
        // Loops until stopped. Each pay line is shown alone for 2.5 seconds and the special line
        // for 3, then all together for 3. For example, two pay lines plus a special line take 11
        // seconds per cycle after the first 1.5-second pause.
        _machine.HideLineWin();
        _machine.HideItemWin();
        yield return new WaitForSeconds(1.5f);
        while (true)
        {
            gWinText.SetActive(false);

            List<int> winLines = new List<int>();
            List<int> itemWins = new List<int>();
            foreach (ESSlotType2ResultLine payLine in result.payLines)
            {
                yield return new WaitForEndOfFrame();
                winLines.Add(payLine.line);
                itemWins.AddRange(payLine.matched);
                _machine.ShowLineAndItemWin(new List<int>() { payLine.line }, payLine.matched);
                yield return new WaitForSeconds(2.5f);
            }
            if (result.IsWinSpecial())
            {
                yield return new WaitForEndOfFrame();
                itemWins.AddRange(result.specialLine.matched);
                _machine.ShowLineAndItemWin(new List<int>(), result.specialLine.matched);
                yield return new WaitForSeconds(3f);
            }
            if (result.winCoins > 0)
            {
                gWinText.SetActive(true);
            }
            _machine.ShowLineAndItemWin(winLines, itemWins);
            yield return new WaitForSeconds(3f);
        }
    }

    public void OnPopupActionResult(SlotType2Action action)
    {
        // Both actions send the same dig request, or a demo dig. They differ only in
        // isDiggingFast, which decides whether the pick popup and dig layer are skipped.
        switch (action)
        {
            case SlotType2Action.DIGGING:
                isDiggingFast = false;
                if (isPlayDemo)
                {
                    DemoDigg();
                }
                else
                {
                    SFSSendSlotDiggActionRequest("digging");
                }
                break;
            case SlotType2Action.DIGGING_FAST:
                isDiggingFast = true;
                if (isPlayDemo)
                {
                    DemoDigg();
                }
                else
                {
                    SFSSendSlotDiggActionRequest("digging");
                }
                break;
        }
    }

    private void InitPlayDemo()
    {
        // Demo play overwrites money, the bet index, the jackpot at that index and the state, and
        // reuses the bet list from the last server session.
        if (demoConfig == null)
        {
            string json = Common.LoadTextAsset("Data/SlotType2Config").text;
            demoConfig = JsonUtility.FromJson<ESSlotType2DemoConfig>(json);
        }
        XODebug.LogWarning("PLAY DEMO");
        slotData.myMoney = demoConfig.money;
        slotData.indexBet = slotData.bets.IndexOf(demoConfig.bet_value);
        slotData.jackpots[slotData.indexBet] = demoConfig.jackpot;
        slotData.serverState = "spinning";
        // The demo plays all 25 lines (the line button is off in demo).
        slotData.lines = new ESSlotType2Data().lines;

        LoadBetType();
        LoadLineSelected();
        LoadMyMoney();
        LoadJackpot();
        EnableButton();
        // Overrides the count from LoadLineSelected with the number of lines the machine defines.
        txtLinePicked.text = _machine.lineWins.Count.ToString();
    }

    private void DemoSpin()
    {
        // Emulates the server's message order: "digging" state when turns were won, then the
        // result, then "spinning" if no turns are pending.
        ESSlotType2Result result = demoConfig.GetRandomSpinResult();
        slotData.FakeUpdateJackpot();
        LoadJackpot();
        // The final balance is cached for the end of the animation. For example, 7500 after the
        // bet plus a 2000 win shows 9500. A jackpot adds the current jackpot, which is then reset
        // to the config value.
        double money = slotData.myMoney + result.winCoins;
        if (result.isWinJackPot)
        {
            money += slotData.GetJackpot();
        }
        cacheUserInfo = new UserPlayingInfo(money);
        SFSObject sfo = new SFSObject();
        if (result.digging > 0)
        {
            sfo = new SFSObject();
            sfo.PutUtfString("gameState", "digging");
            HandleDigging(sfo);
        }

        if (result.isWinJackPot)
        {
            moneyJackPot = slotData.GetJackpot();
            slotData.jackpots[slotData.indexBet] = demoConfig.jackpot;
            LoadJackpot();
        }
        sfo = new SFSObject();
        sfo.PutUtfString("result", JsonUtility.ToJson(result));
        // HandleGameOver starts WaitMachineFinish, so the HandleSprin below only records
        // "spinning" and the coroutine's final UpdateGame acts on it.
        HandleGameOver(sfo);
        if (result.digging <= 0)
        {
            sfo = new SFSObject();
            sfo.PutUtfString("gameState", "spinning");
            HandleSprin(sfo);
        }
    }

    private void DemoDigg()
    {
        SFSObject sfo = new SFSObject();
        ESSlotType2DiggingResult result = demoConfig.GetRandomDiggResult();
        // Caches the balance after this dig, as current money plus the dig amount.
        cacheUserInfo = new UserPlayingInfo(slotData.myMoney + result.money);
        sfo = new SFSObject();
        sfo.PutUtfString("result", JsonUtility.ToJson(result));
        HandleDiggingOver(sfo);
        // HandleDiggingOver has already used up one turn. Turns left keep the "digging" state; the
        // last one switches to "spinning" for the coroutine's final UpdateGame.
        if (slotData.digging > 0)
        {
            sfo = new SFSObject();
            sfo.PutUtfString("gameState", "digging");
            HandleDigging(sfo);
        }
        else
        {
            sfo = new SFSObject();
            sfo.PutUtfString("gameState", "spinning");
            HandleSprin(sfo);
        }
    }
}
