/*
 * Runs one slot machine on its own server connection away from the game screen and shows its
 * results on a linked lobby tile. Init copies game data and settings from the game layer, then
 * connects after a 3-second delay. OnJoinRoomResponse treats the join flagged by isJoinLobby as
 * the lobby join and searches for a room by group id; it treats the next join as the game room.
 * Each failure along this chain schedules WaitToReconnect. The userDidEnter command starts
 * WaitToNextSpin, which plays queued results, sends dig or bet requests, or stops the run. Between
 * steps it waits while the display coroutines hold isMachineRunning.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RunSlotType1BackgroundItem : UILayerSmartfox
{
    public int _GameId;
    public string _BundleName;
    public string _GroupId;
    public string _ZonePrefix;
    public string _BonusName;
    public string _GameName;

    public UILMainGameSlot mainGameItem;
    public MGameData mGameData;

    public Color cJackpot;
    public Color cBigwin;
    public Color cFree;
    public Color cDigg;
    public Color cWin;
    public Color cNormal;

    /// <summary>
    /// isJoinLobby and isJoinGame tell OnJoinRoomResponse which join is being answered; they are
    /// set on connection success and when a room is found.
    /// </summary>
    private bool isJoinLobby;
    private bool isJoinGame;
    /// <summary>
    /// Set by WaitMachineFinish and WaitShowDiggResult for their whole run; WaitToNextSpin takes no
    /// further step until it is false.
    /// </summary>
    private bool isMachineRunning;
    private string zoneName;
    private ESSlotType1Data slotData;
    private DLocalSlotConfig slotConfig;
    private Sfs2X.Entities.Room roomLobby;
    private Sfs2X.Entities.Room roomGame;
    /// <summary>
    /// First-in first-out queue: HandleGameOver appends each parsed result and the spin loop
    /// removes one per pass.
    /// </summary>
    private List<ESSlotType1Result> resultCaches;
    /// <summary>
    /// Replaced by each jackPot command and shown in the jackpot stage; it is reset to 0 only after
    /// the jackpot popup closes.
    /// </summary>
    private double moneyJackPot;
    private bool isWinJackpot;
    /// <summary>
    /// Counts automatic retries and returns to 0 once the game room is joined; starting from 0,
    /// five retries run (counts 1 to 5), and the sixth failure shows the reconnect control instead.
    /// </summary>
    private int countAutoReconnect;

    /// <summary>
    /// Pausing drops the connection and hides the tile; resuming goes through ConnectServer, which
    /// also stops every coroutine started before the pause.
    /// </summary>
    private void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            RemoveListener();
            SFSDisconnect();
            if (mainGameItem != null)
            {
                mainGameItem.HideSlotRunBackground();
            }
        }
        else
        {
            ConnectServer();
        }
    }

    protected override void OnConnectionResponse(Sfs2X.Core.BaseEvent resData)
    {
        if ((bool)resData.Params["success"])
        {
            isJoinLobby = true;
            isJoinGame = false;
            // Logs in to the zone that ConnectServer built, using the stored user id and session
            // id.
            SFSSendLoginRequest(Database.Instance.UserInfo().uid, Database.Instance.UserInfo().session_id, zoneName);
        }
        else
        {
            StartCoroutine(WaitToReconnect());
        }
    }
    protected override void OnConnectionLostResponse(Sfs2X.Core.BaseEvent resData)
    {
        StartCoroutine(WaitToReconnect());
    }
    protected override void OnLoginResponse(Sfs2X.Core.BaseEvent resData)
    {
    }
    protected override void OnLoginErrorResponse(Sfs2X.Core.BaseEvent resData)
    {
        StartCoroutine(WaitToReconnect());
    }
    protected override void OnJoinRoomResponse(Sfs2X.Core.BaseEvent resData)
    {
        if (isJoinLobby)
        {
            roomLobby = (Sfs2X.Entities.Room)resData.Params["room"];
            SFSFindGameRequestByGroupId(_GroupId);
        }
        else if (isJoinGame)
        {
            // The bet list comes from the room's roomDetails variable as strings; each one goes
            // through int.Parse, so a non-numeric entry throws FormatException.
            roomGame = (Sfs2X.Entities.Room)resData.Params["room"];
            var sfo = (Sfs2X.Entities.Data.SFSObject)roomGame.GetVariable("roomDetails").GetSFSObjectValue();
            XODebug.LogWarning("roomDetails: " + sfo.GetDump());
            var listBet = sfo.GetUtfStringArray("listBet");
            slotData.bets = new List<int>();
            foreach (var item in listBet)
            {
                slotData.bets.Add(int.Parse(item));
            }
            // Three jackpot slots start at zero for each game room join.
            slotData.jackpots = new List<double> { 0, 0, 0 };
            countAutoReconnect = 0;
            mainGameItem.ShowSlotRunBackground();
        }
    }
    protected override void OnJoinRoomErrorResponse(Sfs2X.Core.BaseEvent resData)
    {
        StartCoroutine(WaitToReconnect());
    }
    protected override void OnRoomFindResponse(Sfs2X.Core.BaseEvent resData)
    {
        bool isFail = true;
        if (resData.Params.Contains("rooms"))
        {
            List<Sfs2X.Entities.Room> listRoom = (List<Sfs2X.Entities.Room>)resData.Params["rooms"];
            if (listRoom != null && listRoom.Count > 0)
            {
                isFail = false;
                isJoinLobby = false;
                isJoinGame = true;
                // Only the first room returned is joined; a missing or empty list counts as a
                // failure and schedules a retry.
                SFSJoinRoomRequest(listRoom[0].Id, roomLobby.Id, string.Empty);
            }
        }
        if (isFail)
        {
            StartCoroutine(WaitToReconnect());
        }
    }
    /// <summary>
    /// A reply with success set to false is logged and dropped before the switch, so no handler
    /// sees it; commands not listed below are ignored.
    /// </summary>
    protected override void OnExtensionResponse(Sfs2X.Core.BaseEvent resData)
    {
        Sfs2X.Entities.Data.SFSObject sfso = (Sfs2X.Entities.Data.SFSObject)resData.Params["params"];
        string cmd = sfso.GetUtfString("command");
        if (sfso.ContainsKey("success"))
        {
            bool isSuccess = sfso.GetBool("success");
            if (!isSuccess)
            {
                string message = sfso.GetUtfString("description");
                XODebug.Log(message, Common.HEX_RED);
                return;
            }
        }
        switch (cmd)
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
        }
    }
    protected override void OnUserVariablesUpdateEvent(Sfs2X.Core.BaseEvent resData)
    {
        if (!resData.Params.Contains("user")) return;
        Sfs2X.Entities.SFSUser user = (Sfs2X.Entities.SFSUser)resData.Params["user"];
        // Only updates for the local user refresh the stored user info, whose coin balance
        // WaitToNextSpin compares against its stop thresholds.
        if (user.IsItMe)
        {
            Database.Instance.UpdateUserInfo(new UserPlayingInfo(user));
        }
    }
    // Function
    public void Init(LGameSlot20LineType1 lLayer)
    {
        resultCaches = new List<ESSlotType1Result>();
        mainGameItem = null;
        mGameData = lLayer.mGameData;
        slotData = lLayer.slotData;
        slotConfig = lLayer.slotConfig;
        _BundleName = lLayer._BundleName;
        _GroupId = lLayer._GroupId;
        _ZonePrefix = lLayer._ZonePrefix;
        _BonusName = lLayer._BonusName;
        _GameName = lLayer._GameName;
        _GameId = mGameData.datas[0].gid;
        StartCoroutine(WaitToInit());
    }
    private void ConnectServer()
    {
        // A new connection starts its own spin loop on userDidEnter: the old loop and its displays
        // stop here, so no second loop bets beside it.
        StopAllCoroutines();
        // create
        resultCaches = new List<ESSlotType1Result>();
        // Reset because StopAllCoroutines above can end a display coroutine before it clears this
        // flag, and the new loop would otherwise wait on it forever.
        isMachineRunning = false;
        SFSCreateServer();
        AddListener();
        // For example, a prefix "Slot" and a grid value of 3 give the zone "Slot3", which is used
        // both for the connection here and for the login.
        zoneName = _ZonePrefix + mGameData.datas[0].grid;
        // init
        SFSInit(Common.ConvertHostString(mGameData.datas[0].host), mGameData.datas[0].port, zoneName);
    }
    /// <summary>
    /// Listeners are removed before the disconnect so that the old connection's events do not reach
    /// these handlers while the new one is built.
    /// </summary>
    public void Reconnect()
    {
        RemoveListener();
        SFSDisconnect();
        ConnectServer();
    }
    /// <summary>
    /// Stops the spin loop and any display, disconnects and hides the tile, but leaves the
    /// RunSlotBackground dictionaries unchanged; StopRunBackground removes the entry.
    /// </summary>
    public void ClearData()
    {
        StopAllCoroutines();
        isMachineRunning = false;

        // call disconnect server
        RemoveListener();
        SFSDisconnect();

        if (mainGameItem != null)
        {
            mainGameItem.HideSlotRunBackground();
        }
    }
    // handle data
    private void HandleUserDidEnter(Sfs2X.Entities.Data.SFSObject sfo)
    {
        if (sfo.ContainsKey("userInfo"))
        {
            Sfs2X.Entities.Data.ISFSObject userInfo = sfo.GetSFSObject("userInfo");
            if (userInfo.ContainsKey("freeTurn"))
            {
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
            if (userInfo.ContainsKey("lastBet"))
            {
                Sfs2X.Entities.Data.ISFSObject lastBet = userInfo.GetSFSObject("lastBet");
                if (lastBet.ContainsKey("money"))
                {
                    int money = int.Parse(lastBet.GetUtfString("money"));
                    slotData.indexBet = slotData.bets.IndexOf(money);
                }
                if (lastBet.ContainsKey("line"))
                {
                    slotData.lines = new List<int>(lastBet.GetIntArray("line"));
                    if (slotData.lines == null)
                    {
                        slotData.lines = new List<int>();
                    }
                }
            }
        }
        // Each userDidEnter starts one spin loop, so the loop runs only after the server has
        // restored the player's state.
        StartCoroutine(WaitToNextSpin());
    }
    /// <summary>
    /// These three handlers only record the new server state; WaitToNextSpin chooses its next
    /// action from it.
    /// </summary>
    private void HandleSprin(Sfs2X.Entities.Data.SFSObject sfo)
    {
        slotData.serverState = sfo.GetUtfString("gameState");
    }
    private void HandleDigging(Sfs2X.Entities.Data.SFSObject sfo)
    {
        slotData.serverState = sfo.GetUtfString("gameState");
    }
    private void HandleFreeTurn(Sfs2X.Entities.Data.SFSObject sfo)
    {
        slotData.serverState = sfo.GetUtfString("gameState");
    }
    /// <summary>
    /// Same sum as HandleDiggingOver, but read from an array of objects instead of JSON strings.
    /// </summary>
    private void HandleDiggingOverWebGL(Sfs2X.Entities.Data.SFSObject sfo)
    {
        var result = sfo.GetSFSArray("result");
        slotData.digging = 0;
        double moneyGet = 0;
        for (int i = 0; i < result.Count; i++)
        {
            var item = result.GetSFSObject(i);
            moneyGet += item.GetInt("money");
        }

        // show effect money
        StartCoroutine(WaitShowDiggResult(moneyGet));
    }
    /// <summary>
    /// Each result entry is a JSON string parsed into a bean, and their money values are summed;
    /// entries of 200 and 300 show 500. Setting digging to 0 ends the bonus count.
    /// </summary>
    private void HandleDiggingOver(Sfs2X.Entities.Data.SFSObject sfo)
    {
        var result = sfo.GetUtfStringArray("result");
        slotData.digging = 0;
        double moneyGet = 0;
        foreach (var item in result)
        {
            var diggingBean = JsonUtility.FromJson<ESSlotType1DiggingBean>(item);
            moneyGet += diggingBean.money;
        }

        // show effect money
        StartCoroutine(WaitShowDiggResult(moneyGet));
    }
    /// <summary>
    /// A missing or empty result shows an error text on the tile; any other result is queued and
    /// played on a later loop pass, not here.
    /// </summary>
    private void HandleGameOver(Sfs2X.Entities.Data.SFSObject sfo)
    {
        string result = string.Empty;
        if (sfo.ContainsKey("result"))
        {
            result = sfo.GetUtfString("result");
        }
        if (string.IsNullOrEmpty(result))
        {
            // show slot error
            if (mainGameItem != null)
            {
                mainGameItem.ShowSlotWin("Quay lỗi", cNormal);
            }
        }
        else
        {
            resultCaches.Add(JsonUtility.FromJson<ESSlotType1Result>(result));
        }
    }
    private void HandleJackPot(Sfs2X.Entities.Data.SFSObject sfo)
    {
        string moneyAdd = sfo.GetUtfString("moneyAdd");
        // Replaces the stored jackpot amount rather than adding to it.
        moneyJackPot = double.Parse(moneyAdd);
    }
    // coroutines
    private IEnumerator WaitMachineFinish(ESSlotType1Result result)
    {
        isMachineRunning = true;
        // show win special
        if (result.isWinSpecial)
        {
            if (mainGameItem != null)
            {
                mainGameItem.ShowSlotWin("BIG WIN\n" + Common.SetSizeString(Common.FillColorString(Common.ConvertStringMoney(result.winCoins), "#42FF8C"), 24), cBigwin);
            }
            // assetbundle is downloading --> flying notify
            if (AssetbundlesManager.Instance.IsDownloading())
            {
                var strNoti = "Chúc mừng bạn đã trúng " + Common.FillColorString("BIG WIN +" + Common.ConvertStringMoney(result.winCoins), Common.HEX_YELLOW_DARK) + " trong trò chơi " + Common.FillColorString(_GameName, Common.HEX_ORANGE);
                NotifyController.Instance.Init(strNoti, NotifyController.TypeNotify.Success);
                if (result.isWinJackPot || result.freeSpins > 0 || result.digging > 0 || result.winCoins > 0)
                {
                    yield return new WaitForSeconds(2.8f);
                }
            }
            else
            {
                LSlotWinType1 lWin = null;
                UILayerController.Instance.ShowLayer(UILayerKey.LSlotWinType1, _BundleName, (layer) =>
                {
                    lWin = (LSlotWinType1)layer;
                });
                // ShowLayer hands back the layer through its callback, so the coroutine polls
                // until the callback has run; it then waits for the popup's close callback.
                yield return new WaitUntil(() =>
                {
                    return lWin != null;
                });
                lWin.allowDestroy = true;
                bool isClose = false;
                lWin.InitBigWin(result.winCoins, () =>
                {
                    isClose = true;
                });
                lWin.SetAlpha(0.82f);
                yield return new WaitUntil(() =>
                {
                    return isClose;
                });
                // The bundle is kept when a jackpot stage follows, because that popup is loaded
                // from the same bundle.
                if (!result.isWinJackPot)
                {
                    AssetbundlesManager.Instance.ClearAssetBundleByKey(_BundleName);
                }
            }
            // Zeroed because the big win already showed the amount. A big win of 50000 with no
            // other prize skips the coin stage, and isWinSpecial also skips the 1-second idle
            // pause.
            result.winCoins = 0;
        }
        // Read by WaitToNextSpin, which stops the run after a jackpot when
        // slotConfig.isJackpotStop is set.
        isWinJackpot = result.isWinJackPot;
        // show win jackpot
        if (result.isWinJackPot)
        {
            if (mainGameItem != null)
            {
                mainGameItem.ShowSlotWin("JACKPOT\n" + Common.SetSizeString(Common.FillColorString(Common.ConvertStringMoney(moneyJackPot), "#42FF8C"), 24), cJackpot);
            }
            // assetbundle is downloading --> flying notify
            if (AssetbundlesManager.Instance.IsDownloading())
            {
                var strNoti = "Chúc mừng bạn đã trúng " + Common.FillColorString("JACKPOT +" + Common.ConvertStringMoney(moneyJackPot), Common.HEX_YELLOW_DARK) + " trong trò chơi " + Common.FillColorString(_GameName, Common.HEX_ORANGE);
                NotifyController.Instance.Init(strNoti, NotifyController.TypeNotify.Success);
                if (result.freeSpins > 0 || result.digging > 0 || result.winCoins > 0)
                {
                    yield return new WaitForSeconds(2.8f);
                }
            }
            else
            {
                LSlotWinType1 lWin = null;
                UILayerController.Instance.ShowLayer(UILayerKey.LSlotWinType1, _BundleName, (layer) =>
                {
                    lWin = (LSlotWinType1)layer;
                });
                yield return new WaitUntil(() =>
                {
                    return lWin != null;
                });
                lWin.allowDestroy = true;
                bool isClose = false;
                lWin.InitJackPot(moneyJackPot, () =>
                {
                    isClose = true;
                });
                lWin.SetAlpha(0.82f);
                yield return new WaitUntil(() =>
                {
                    return isClose;
                });
                // Only the popup path resets the amount; after a downloading notice the old value
                // stays until the next jackPot command.
                moneyJackPot = 0;
                AssetbundlesManager.Instance.ClearAssetBundleByKey(_BundleName);
            }
        }
        // show free spin
        if (result.freeSpins > 0)
        {
            if (mainGameItem != null)
            {
                mainGameItem.ShowSlotWin(Common.SetSizeString("+" + result.freeSpins + " lần quay miễn phí", 24), cFree);
            }
            if (result.digging > 0 || result.winCoins > 0)
            {
                yield return new WaitForSeconds(2.8f);
            }
        }
        // show bonus game
        if (result.digging > 0)
        {
            if (mainGameItem != null)
            {
                mainGameItem.ShowSlotWin(Common.SetSizeString("+" + result.digging + " lần " + _BonusName, 24), cDigg);
            }
            if (result.winCoins > 0)
            {
                yield return new WaitForSeconds(2.8f);
            }
        }
        // show money win
        if (result.winCoins > 0)
        {
            if (mainGameItem != null)
            {
                mainGameItem.ShowSlotWin("+" + Common.ConvertStringMoney(result.winCoins), cWin);
            }
            yield return new WaitForSeconds(2.5f);
        }
        else
        {
            // A plain spin with no prize still waits 1 second, so the loop does not send the next
            // bet at once.
            if (result.digging <= 0 && result.freeSpins <= 0 && !result.isWinJackPot && !result.isWinSpecial)
            {
                yield return new WaitForSeconds(1f);
            }
        }
        isMachineRunning = false;
    }
    /// <summary>
    /// Shows the bonus total on the tile and holds the spin loop for 5 seconds.
    /// </summary>
    private IEnumerator WaitShowDiggResult(double money)
    {
        isMachineRunning = true;

        // show increase or decrease
        if (mainGameItem != null)
        {
            mainGameItem.ShowSlotWin(_BonusName + "\n" + Common.FillColorString(Common.ConvertStringMoney(money), Common.HEX_YELLOW), cDigg);
        }
        yield return new WaitForSeconds(5f);

        isMachineRunning = false;
    }
    /// <summary>
    /// Shows the reason for 5 seconds, then asks RunSlotBackground to remove this item, which
    /// clears its data and destroys it.
    /// </summary>
    private IEnumerator WaitToHideRun(string message)
    {
        // show increase or decrease
        if (mainGameItem != null)
        {
            mainGameItem.ShowSlotWin(message, cNormal);
        }
        yield return new WaitForSeconds(5f);
        // hide
        RunSlotBackground.Instance.StopRunBackground(_GameId);
    }
    private IEnumerator WaitToReconnect()
    {
        // After five retries this shows the reconnect control once and schedules nothing more;
        // otherwise it counts the attempt and reconnects after 5 seconds.
        if (countAutoReconnect > 4)
        {
            // show reconnect
            if (mainGameItem != null)
            {
                mainGameItem.ShowSlotReconnect();
            }
            yield return new WaitForEndOfFrame();
        }
        else
        {
            countAutoReconnect++;
            yield return new WaitForSeconds(5f);
            // reconnect
            Reconnect();
        }
    }
    private IEnumerator WaitToInit()
    {
        yield return new WaitForSeconds(3f);
        ConnectServer();
    }
    /// <summary>
    /// Each pass takes one action and then waits: until the display ends if one started, otherwise
    /// 3 seconds. StartCoroutine runs WaitMachineFinish up to its first yield at once, so
    /// isMachineRunning is already true when it is checked below.
    /// </summary>
    private IEnumerator WaitToNextSpin()
    {
        bool isRuning = true;
        while (isRuning)
        {
            // Checked before the queue, so a jackpot stops the run even if results are still
            // queued.
            if (isWinJackpot && slotConfig.isJackpotStop)
            {
                // hide
                StartCoroutine(WaitToHideRun("Tự động dừng"));
                isRuning = false;
            }
            else if (resultCaches.Count > 0)
            {
                var result = resultCaches[0];
                resultCaches.RemoveAt(0);

                StartCoroutine(WaitMachineFinish(result));
            }
            else
            {
                if (slotData.serverState == "digging")
                {
                    // Sends one multi-dig request while the server is in its dig state; the
                    // server's diggingOver reply sets digging to 0 and shows the total.
                    SFSSendSlotDiggActionRequest("diggingMulti");
                }
                else if (slotData.serverState == "freeTurn")
                {
                    // free
                }
                else
                {
                    // The stop threshold is checked first and includes equality: with moneyStop at
                    // 10000, a balance of exactly 10000 ends the run with the stop message.
                    if (Database.Instance.UserInfo().coin <= slotConfig.moneyStop)
                    {
                        // hide
                        StartCoroutine(WaitToHideRun("Tự động dừng"));
                        isRuning = false;
                    }
                    else if (Database.Instance.UserInfo().coin < slotData.GetTotalBet())
                    {
                        // hide
                        StartCoroutine(WaitToHideRun("Không đủ tiền"));
                        isRuning = false;
                    }
                    else
                    {
                        // The reply comes back as gameOver and is queued, so the result plays on
                        // the pass after the 3-second wait.
                        SFSSendSlotBetRequest(slotData.GetCurrentBet(), slotData.lines);
                    }
                }
            }
            if (isMachineRunning)
            {
                yield return new WaitUntil(() =>
                {
                    return !isMachineRunning;
                });
            }
            else
            {
                yield return new WaitForSeconds(3f);
            }
        }
    }
}
