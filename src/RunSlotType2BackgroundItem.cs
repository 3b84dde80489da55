/*
 * Plays a slot machine automatically against a SmartFox server while its game screen is not open.
 * Init copies settings from a slot layer and connects after two seconds. Connecting logs into a
 * zone, and the isJoinLobby and isJoinGame flags decide whether a room join is treated as the
 * lobby, which triggers a game-room search, or as the game room, which loads the bet list. The
 * server's userDidEnter restores the last bet and starts WaitToNextSpin, which sends one bet or
 * digging request at a time and waits until isMachineRunning is cleared by a result coroutine or a
 * failed extension reply. Connection, login, join and search failures go to WaitToReconnect.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Linq;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;

public class RunSlotType2BackgroundItem : UILayerSmartfox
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
    /// The join-room callback reads these two flags to tell a lobby join from a game-room join;
    /// OnConnectionResponse and OnRoomFindResponse set them.
    /// </summary>
    bool isJoinLobby;
    bool isJoinGame;
    /// <summary>
    /// Gate for the spin loop: set before each request and cleared by WaitMachineFinish,
    /// WaitShowDiggResult or an extension reply with success false.
    /// </summary>
    bool isMachineRunning;

    string zoneName;
    
    ESSlotType2Data slotData;
    DLocalSlotConfig slotConfig;
    Room roomLobby;
    Room roomGame;
    ESSlotType2Result result;
    /// <summary>
    /// Filled by the jackPot command and shown later by WaitMachineFinish when a result reports a
    /// jackpot win.
    /// </summary>
    double moneyJackPot;

    /// <summary>
    /// Counts automatic reconnects; it is reset only when a game room is joined, so repeated
    /// failures before that reach the limit in WaitToReconnect.
    /// </summary>
    int countAutoReconnect;

    /// <summary>
    /// Set from the last finished result; the spin loop stops on it when slotConfig.isJackpotStop
    /// is on.
    /// </summary>
    bool isWinJackpot;

    private void OnApplicationPause(bool paused)
    {
        // Pausing drops listeners and the connection; resuming builds a new connection through
        // ConnectServer instead of reusing the old one.
        if(paused)
        {
            RemoveListener();
            SFSDisconnect();
            if(mainGameItem != null)
            {
                mainGameItem.HideSlotRunBackground();
            }
        }
        else
        {
            ConnectServer();
        }
    }

    protected override void OnConnectionResponse(BaseEvent resData)
    {
        if ((bool)resData.Params["success"])
        {
            // Marks the next room join as the lobby before logging in.
            isJoinLobby = true;
            isJoinGame = false;
            SFSSendLoginRequest(Database.Instance.UserInfo().uid, Database.Instance.UserInfo().session_id, zoneName);
        }
        else
        {
            StartCoroutine(WaitToReconnect());
        }
    }

    protected override void OnConnectionLostResponse(BaseEvent resData)
    {
        StartCoroutine(WaitToReconnect());
    }

    protected override void OnLoginResponse(BaseEvent resData)
    {
    }

    protected override void OnLoginErrorResponse(BaseEvent resData)
    {
        StartCoroutine(WaitToReconnect());
    }

    protected override void OnJoinRoomResponse(BaseEvent resData)
    {
        if (isJoinLobby)
        {
            // The lobby room is kept because its Id is passed along when the game room is joined.
            roomLobby = (Room)resData.Params["room"];

            SFSFindGameRequestByGroupId(_GroupId);
        }
        else if (isJoinGame)
        {
            roomGame = (Room)resData.Params["room"];

            SFSObject roomDetails = (SFSObject)roomGame.GetVariable("roomDetails").GetSFSObjectValue();
            XODebug.LogWarning("roomDetails: " + roomDetails.GetDump());

            // Each bet arrives as a string and is parsed to int; a non-numeric entry makes
            // int.Parse throw.
            var bets = roomDetails.GetUtfStringArray("listBet");

            slotData.bets = new System.Collections.Generic.List<int>();
            foreach (var bet in bets)
            {
                slotData.bets.Add(int.Parse(bet));
            }

            // Jackpot values restart as three zeros on every game-room join.
            slotData.jackpots = new System.Collections.Generic.List<double> { 0, 0, 0 };

            // Reaching the game room counts as a good connection, so the reconnect budget starts
            // over.
            countAutoReconnect = 0;

            if(mainGameItem != null)
            {
                mainGameItem.ShowSlotRunBackground();
            }
        }
    }

    protected override void OnJoinRoomErrorResponse(BaseEvent resData)
    {
        StartCoroutine(WaitToReconnect());
    }

    protected override void OnRoomFindResponse(BaseEvent resData)
    {
        bool isError = true;

        // A missing rooms entry, a null list or an empty list all lead to a reconnect attempt.
        if (resData.Params.Contains("rooms"))
        {
            System.Collections.Generic.List<Room> rooms = (System.Collections.Generic.List<Room>)resData.Params["rooms"];

            if (rooms != null && rooms.Count > 0)
            {
                isError = false;

                isJoinLobby = false;
                isJoinGame = true;

                // Only the first room found is joined, and the flags switch so that the join
                // callback takes the game-room branch.
                SFSJoinRoomRequest(rooms[0].Id, roomLobby.Id, string.Empty);
            }
        }

        if(isError)
        {
            StartCoroutine(WaitToReconnect());
        }
    }

    protected override void OnExtensionResponse(BaseEvent resData)
    {
        SFSObject sfo = (SFSObject)resData.Params["params"];
        string command = sfo.GetUtfString("command");

        //Check success
        if (sfo.ContainsKey("success"))
        {
            // A failed reply clears isMachineRunning and returns before the command switch, so the
            // spin loop's wait ends and it sends its next request.
            bool success = sfo.GetBool("success");
            if (!success)
            {
                string error = sfo.GetUtfString("description");
                XODebug.Log(error, Common.HEX_RED);
                isMachineRunning = false;
                return;
            }
        }

        // Commands not listed here are ignored.
        switch (command)
        {
            case "userDidEnter":
                HandleUserDidEnter(sfo);
                break;
            case "sprin":
                HandleSprin(sfo);
                break;
            case "digging":
                HandleDigging(sfo);
                break;
            case "diggingOver":
                HandleDiggingOver(sfo);
                break;
            case "gameOver":
                HandleGameOver(sfo);
                break;
            case "jackPot":
                HandleJackPot(sfo);
                break;
        }
    }

    protected override void OnUserVariablesUpdateEvent(BaseEvent resData)
    {
        if(resData.Params.Contains("user") == false)
        {
            return;
        }

        SFSUser user = (SFSUser)resData.Params["user"];
        // Only the local user's variable updates reach Database; updates for other users are
        // dropped.
        if (user.IsItMe)
        {
            Database.Instance.UpdateUserInfo(new UserPlayingInfo(user));
        }
    }

    public void Init(LGameSlot25LineType2 lLayer)
    {
        // The result from any earlier run is cleared before the new settings are copied in.
        result = null;

        mGameData = lLayer.mGameData;
        slotData = lLayer.slotData;
        slotConfig = lLayer.slotConfig;

        _BundleName = lLayer._BundleName;
        _GroupId = lLayer._GroupId;
        _ZonePrefix = lLayer._ZonePrefix;
        _BonusName = lLayer._BonusName;
        _GameName = lLayer._GameName;

        // The game id, host, port and zone grid all come from the first entry of mGameData.datas.
        _GameId = mGameData.datas[0].gid;
        // Connecting waits two seconds after Init.
        StartCoroutine(WaitToInit());
    }

    void ConnectServer()
    {
        // The old connection's spin loop and displays stop, so the loop userDidEnter starts is the
        // only one that bets.
        StopAllCoroutines();
        result = null;
        isMachineRunning = false;

        SFSCreateServer();
        AddListener();

        // The zone name is the zone prefix followed by the grid value of the first data entry.
        zoneName = _ZonePrefix + mGameData.datas[0].grid;
        SFSInit(Common.ConvertHostString(mGameData.datas[0].host), mGameData.datas[0].port, zoneName);
    }

    public void Reconnect()
    {
        // Listeners are removed and the old connection is dropped before ConnectServer creates a
        // new server object and adds listeners again.
        RemoveListener();
        SFSDisconnect();
        ConnectServer();
    }

    public void ClearData()
    {
        // Stopping the coroutines ends the spin loop and any result display, so no further bet is
        // sent after the disconnect.
        StopAllCoroutines();

        isMachineRunning = false;
        RemoveListener();
        SFSDisconnect();

        if (mainGameItem != null)
        {
            mainGameItem.HideSlotRunBackground();
        }
    }

    void HandleUserDidEnter(SFSObject sfo)
    {
        if (sfo.ContainsKey("userInfo"))
        {
            ISFSObject userInfo = sfo.GetSFSObject("userInfo");

            if (userInfo.ContainsKey("diggTurn"))
            {
                // A missing diggTurn resets the digging count to 0 rather than keeping the earlier
                // value.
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
                ISFSObject lastBet = userInfo.GetSFSObject("lastBet");
                if (lastBet.ContainsKey("money"))
                {
                    var money = int.Parse(lastBet.GetUtfString("money"));
                    // IndexOf gives -1 when the last bet amount is not in the bet list read on
                    // room join.
                    slotData.indexBet = slotData.bets.IndexOf(money);
                }

                if (lastBet.ContainsKey("line"))
                {
                    slotData.lines = lastBet.GetIntArray("line").ToList();
                    if (slotData.lines == null)
                    {
                        slotData.lines = new System.Collections.Generic.List<int>();
                    }
                }
            }
        }

        // The spin loop starts only after the server reports the user has entered, so bets and
        // lines are restored first.
        StartCoroutine(WaitToNextSpin());
    }

    void HandleSprin(SFSObject sfo)
    {
        // Spin and digging replies only record the server state; isMachineRunning stays set until
        // a gameOver or diggingOver reply finishes the turn.
        slotData.serverState = sfo.GetUtfString("gameState");
    }

    void HandleDigging(SFSObject sfo)
    {
        slotData.serverState = sfo.GetUtfString("gameState");
    }

    void HandleDiggingOver(SFSObject sfo)
    {
        string result = string.Empty;
        if (sfo.ContainsKey("result"))
        {
            result = sfo.GetUtfString("result");
        }

        // An empty digging result sends another digging request, and isMachineRunning stays set
        // until a result arrives.
        if (string.IsNullOrEmpty(result))
        {
            SFSSendSlotDiggActionRequest("digging");
        }
        else
        {
            ESSlotType2DiggingResult diggData = JsonUtility.FromJson<ESSlotType2DiggingResult>(result);
            StartCoroutine(WaitShowDiggResult(diggData));
        }
    }

    void HandleGameOver(SFSObject sfo)
    {
        string response = string.Empty;

        if (sfo.ContainsKey("result"))
        {
            response = sfo.GetUtfString("result");
        }

        // An empty result shows an error message and resends the same bet and lines, and the spin
        // loop keeps waiting because isMachineRunning stays set.
        if (string.IsNullOrEmpty(response))
        {
            if (mainGameItem != null)
            {
                mainGameItem.ShowSlotWin("Quay lỗi", cNormal);
            }

            SFSSendSlotBetRequest(slotData.GetCurrentBet(), slotData.lines);
        }
        else
        {
            // The parsed result is also kept in the field, which ConnectServer and
            // WaitMachineFinish clear later.
            this.result = JsonUtility.FromJson<ESSlotType2Result>(response);
            StartCoroutine(WaitMachineFinish(this.result));
        }
    }

    void HandleJackPot(SFSObject sfo)
    {
        string money = sfo.GetUtfString("moneyAdd");

        // The amount is kept until a jackpot result shows it, and double.Parse throws on a
        // non-numeric value.
        moneyJackPot = double.Parse(money);
    }

    /// <summary>
    /// Shows a big win, then a jackpot, then a plain win, each only when flagged, and clears
    /// isMachineRunning at the end so the spin loop can send the next bet.
    /// </summary>
    IEnumerator WaitMachineFinish(ESSlotType2Result result)
    {
        isMachineRunning = true;

        if (result.isWinSpecial)
        {
            if (mainGameItem != null)
            {
                mainGameItem.ShowSlotWin("BIG WIN\n" + Common.SetSizeString(Common.FillColorString(Common.ConvertStringMoney(result.winCoins), "#42FF8C"), 24), cBigwin);
            }

            // While asset bundles are downloading, only a notification is shown and the loop waits
            // 2.8 seconds; otherwise the full win layer is loaded and waited on until it closes.
            if (AssetbundlesManager.Instance.IsDownloading())
            {
                string strNoti = "Bạn đã trúng " + Common.FillColorString("BIG WIN +" + Common.ConvertStringMoney(result.winCoins), Common.HEX_YELLOW_DARK) + " trong trò chơi " + Common.FillColorString(_GameName, Common.HEX_ORANGE);
                NotifyController.Instance.Init(strNoti, NotifyController.TypeNotify.Success);

                if(result.isWinJackPot || result.winCoins > 0)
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

                // ShowLayer reports the layer through a callback, so the coroutine waits each
                // frame until that callback has stored it.
                yield return new WaitUntil(() => lWin != null);

                lWin.allowDestroy = true;

                bool isClose = false;
                lWin.InitBigWin(result.winCoins, () =>
                {
                    isClose = true;
                });
                lWin.SetAlpha(0.82f);

                yield return new WaitUntil(() => isClose);

                // The bundle stays loaded when a jackpot follows, because the jackpot layer comes
                // from the same bundle and clears it after closing.
                if (result.isWinJackPot == false)
                {
                    AssetbundlesManager.Instance.ClearAssetBundleByKey(_BundleName);
                }
            }

            // Zeroing winCoins keeps the plain-win block below from showing the same money a
            // second time.
            result.winCoins = 0;
        }

        // Saved before any display so that the spin loop can stop on a jackpot win.
        this.isWinJackpot = result.isWinJackPot;

        if (result.isWinJackPot)
        {
            if (mainGameItem != null)
            {
                mainGameItem.ShowSlotWin("JACKPOT\n" + Common.SetSizeString(Common.FillColorString(Common.ConvertStringMoney(moneyJackPot), "#42FF8C"), 24), cJackpot);
            }

            if (AssetbundlesManager.Instance.IsDownloading())
            {
                string strNoti = "Bạn đã trúng " + Common.FillColorString("JACKPOT +" + Common.ConvertStringMoney(moneyJackPot), Common.HEX_YELLOW_DARK) + " trong trò chơi " + Common.FillColorString(_GameName, Common.HEX_ORANGE);
                NotifyController.Instance.Init(strNoti, NotifyController.TypeNotify.Success);

                if (result.winCoins > 0)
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

                yield return new WaitUntil(() => lWin != null);

                lWin.allowDestroy = true;

                bool isClose = false;
                lWin.InitJackPot(moneyJackPot, () =>
                {
                    isClose = true;
                });
                lWin.SetAlpha(0.82f);

                yield return new WaitUntil(() => isClose);

                // The stored jackpot amount is reset only after the full jackpot layer closes; the
                // notification path leaves it unchanged.
                moneyJackPot = 0;
                AssetbundlesManager.Instance.ClearAssetBundleByKey(_BundleName);
            }
        }

        if (result.winCoins > 0)
        {
            if (mainGameItem != null)
            {
                mainGameItem.ShowSlotWin("+" + Common.ConvertStringMoney(result.winCoins), cWin);
            }

            // A plain win is shown for 2.5 seconds, a turn with no win waits 1 second, and a turn
            // after a special or jackpot display has no extra wait.
            yield return new WaitForSeconds(2.5f);
        }
        else if (result.isWinJackPot == false && result.isWinSpecial == false)
        {
            yield return new WaitForSeconds(1);
        }

        this.result = null;
        isMachineRunning = false;
    }

    IEnumerator WaitShowDiggResult(ESSlotType2DiggingResult result)
    {
        // Shows the digging count for 2.5 seconds and the digging money for 3 seconds, then
        // releases the spin loop.
        isMachineRunning = true;
        if (mainGameItem != null)
        {
            mainGameItem.ShowSlotWin(Common.SetSizeString( "+" + result.diggingBean.pickme + " lần " + _BonusName, 24), cDigg);
        }
        yield return new WaitForSeconds(2.5f);
        if (mainGameItem != null)
        {
            mainGameItem.ShowSlotWin(_BonusName + "\n" + "+" + Common.FillColorString(Common.ConvertStringMoney(result.money), Common.HEX_YELLOW), cDigg);
        }
        yield return new WaitForSeconds(3f);

        isMachineRunning = false;
    }

    /// <summary>
    /// Shows the stop message for five seconds, then asks RunSlotBackground to stop this game's
    /// background run by its game id.
    /// </summary>
    IEnumerator WaitToHideRun(string message)
    {
        if (mainGameItem != null)
        {
            mainGameItem.ShowSlotWin(message, cNormal);
        }
        yield return new WaitForSeconds(5);
        RunSlotBackground.Instance.StopRunBackground(_GameId);
    }

    IEnumerator WaitToReconnect()
    {
        // Five automatic reconnects run, five seconds apart; once countAutoReconnect reaches 5,
        // the reconnect prompt is shown and no further automatic attempt is made.
        if (countAutoReconnect > 4)
        {
            if (mainGameItem != null)
            {
                mainGameItem.ShowSlotReconnect();
            }

            yield return new WaitForEndOfFrame();
        }
        else
        {
            countAutoReconnect++;
            yield return new WaitForSeconds(5);
            // Reconnect calls ConnectServer, whose StopAllCoroutines also covers this coroutine,
            // but nothing in it follows this call.
            Reconnect();
        }
    }

    IEnumerator WaitToInit()
    {
        yield return new WaitForSeconds(2);
        ConnectServer();
    }

    /// <summary>
    /// Each pass either stops the loop or sends one request and then waits until isMachineRunning
    /// is cleared; the three-second wait runs only on a stopping pass, after which the loop ends.
    /// </summary>
    IEnumerator WaitToNextSpin()
    {
        bool isRuning = true;

        while(isRuning)
        {
            // A jackpot from the previous turn stops the loop before any state check when
            // isJackpotStop is on.
            if (this.isWinJackpot && slotConfig.isJackpotStop)
            {
                StartCoroutine(WaitToHideRun("Tự động dừng"));
                isRuning = false;
            }
            else
            {
                switch (slotData.serverState)
                {
                    // While the server is in the digging state, digging requests are sent instead
                    // of bets, with no coin checks.
                    case "digging":
                        isMachineRunning = true;
                        SFSSendSlotDiggActionRequest("digging");
                        break;

                    default:
                        // The stop check uses <=, so with moneyStop 1000 a coin balance of exactly
                        // 1000 stops the loop; a balance of 1500 with a total bet of 2000 fails
                        // the next check and stops with the not-enough-money message.
                        if (Database.Instance.UserInfo().coin <= slotConfig.moneyStop)
                        {
                            StartCoroutine(WaitToHideRun("Tự động dừng"));
                            isRuning = false;
                        }
                        else if (Database.Instance.UserInfo().coin < slotData.GetTotalBet())
                        {
                            StartCoroutine(WaitToHideRun("Không đủ tiền"));
                            isRuning = false;
                        }
                        else
                        {
                            isMachineRunning = true;
                            SFSSendSlotBetRequest(slotData.GetCurrentBet(), slotData.lines);
                        }
                        break;
                }
            }

            if (isMachineRunning)
            {
                yield return new WaitUntil(() => !isMachineRunning);
            }
            else
            {
                yield return new WaitForSeconds(3);
            }
        }
    }
}
