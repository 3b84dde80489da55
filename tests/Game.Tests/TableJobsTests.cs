/*
 * Plays the lobby and the card and betting tables end to end: each test boots, signs in, opens a
 * game's lobby through a tile built in code, and acts through Do click paths, with a second
 * SmartFox connection from SecondPlayer when a host, guest or inviter is needed. Balances are
 * checked against the server with ServerCoin, the second player's through the token SecondPlayer
 * keeps. The static fields second, secondToken and results are shared across tests; Dispose closes
 * the second connection and WatchResults clears results before each watch. Card ids are rank × 4 +
 * suit, used by the dealt stacks and the Sam rule checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Lobby and table games over the SmartFox stand-in (issue 10): tile -> lobby, room list, quick
    /// play, join, create, find by number, chat and leave, and the card tables' rounds.
    /// </summary>
    public class TableJobsTests : GameWorld, IDisposable
    {
        /// <summary>
        /// Game ids, passed to the tile that opens each lobby.
        /// </summary>
        const int Sam = 16;
        const int XocDia = 13;
        const int BauCua = 18;
        const int MauBinh = 6;
        const int TienLen = 3;

        /// <summary>Taps a card-game tile on the home layer: the tile's own handler (GetGameData,
        /// connect, login, Lobby) and waits for the lobby's room list.</summary>
        static LLobby OpenLobby(int gameId)
        {
            var tile = new GameObject("tile").AddComponent<UILMainGameItem>();
            tile.mGameInfo = new MGameInfo { Id = gameId, CateId = (int)ESCategory.MiniGames, Status = 2, Name = "tile" };
            // The tile's own click handler is called directly, with only the fields set above.
            tile.ButtonChooseClickListener();
            // esRoomList is null until the list arrives, so ?. makes the check false until then.
            RunUntil(() => UILayerController.Instance.IsCurrentLayer(UILayerKey.LLobby)
                && UILayerController.Instance.GetLayer<LLobby>().esRoomList?.rooms.Count > 0, what: "the lobby's room list");
            return UILayerController.Instance.GetLayer<LLobby>();
        }

        static T WaitLayer<T>() where T : UILayer
        {
            // The layer key is parsed from the class name, so each T needs a UILayerKey member of
            // the same name; Enum.Parse throws otherwise.
            var key = (UILayerKey)Enum.Parse(typeof(UILayerKey), typeof(T).Name);
            RunUntil(() => UILayerController.Instance.IsCurrentLayer(key), what: key.ToString());
            return UILayerController.Instance.GetLayer<T>();
        }

        /// <summary>The row of the lobby list showing room "p.id".</summary>
        static int Row(int roomId)
        {
            var content = UILayerController.Instance.GetLayer<LLobby>().scroll.content;
            // Rows are matched by room id rather than by position in esRoomList; a missing row
            // throws so the test fails at once.
            for (int i = 0; i < content.childCount; i++)
            {
                if (content.GetChild(i).GetComponent<UILLobby>().data.room.Id == roomId) return i;
            }
            throw new InvalidOperationException("no row for room " + roomId);
        }

        /// <summary>Start, sign in, open the game's lobby and take the table of that bet.</summary>
        static T Sit<T>(string user, int gameId, long bet) where T : UILayer
        {
            Boot();
            SignIn(user);
            JoinRow(OpenLobby(gameId), bet);
            return WaitLayer<T>();
        }

        static void JoinRow(LLobby lobby, long bet)
        {
            // The first room with that bet; First throws if the lobby lists none.
            int roomId = lobby.esRoomList.rooms.First(r => r.esRoomDetail.roomBet == bet).room.Id;
            Do("click LLobby.scroll.content." + Row(roomId) + ".gameObject.UILLobby.ButtonJoinRoomClickListener");
        }

        /// <summary>Another player on his own connection, in the zone's Lobby (the test pumps it).</summary>
        static SmartFox SecondPlayer(string user, string zone)
        {
            var settings = StartServer();
            // The token is kept in secondToken for ServerCoin(secondToken) later in the test.
            string token = secondToken = Api("SignIn", null, ("UserName", user), ("Password", "123456"), ("Captcha", "")).GetProperty("data").GetString();
            JsonElement info = Api("GetUserMobile", token).GetProperty("data");
            // uid and session id serve as the SmartFox login name and password below.
            string uid = info.GetProperty("uid").GetString(), session = info.GetProperty("session_id").GetString();

            var sfs = new SmartFox();
            // Login is sent as soon as the connection event arrives.
            sfs.AddEventListener(SFSEvent.CONNECTION, e => sfs.Send(new LoginRequest(uid, session, zone)));
            sfs.Connect(new Sfs2X.Util.ConfigData { Host = settings.host, Port = settings.sfs_port, Zone = zone });
            // Only the test pumps this connection, so ProcessEvents runs inside each poll; the
            // wait ends once the zone's Lobby room is joined.
            RunUntil(() => { sfs.ProcessEvents(); return sfs.LastJoinedRoom?.Name == "Lobby"; }, what: user + " in the Lobby");
            // Kept statically so Dispose can disconnect it after the test.
            second = sfs;
            return sfs;
        }

        static SmartFox second;
        /// <summary>
        /// Flags for reading the layers' private instance fields.
        /// </summary>
        const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;
        static string secondToken;
        /// <summary>
        /// The last resultIndex array seen by WatchResults.
        /// </summary>
        static int[] results;

        /// <summary>Keeps the gates (Xoc Dia) or dice (Bau Cua) of each round's resultsState pushed to the layer's connection.</summary>
        static void WatchResults(UILayer game)
        {
            // Cleared first, so a result from an earlier test or watch is not taken for this one.
            results = null;
            Sfs(game).AddEventListener(SFSEvent.EXTENSION_RESPONSE, e =>
            {
                var data = (ISFSObject)e.Params["params"];
                // Only resultsState answers carry the round's result, under gameInfo.resultIndex.
                if (data.GetUtfString("command") == "resultsState") results = data.GetSFSObject("gameInfo").GetIntArray("resultIndex");
            });
        }

        /// <summary>
        /// The layer's private SmartFox connection, read from UILayerSmartfox's _sfs field.
        /// </summary>
        static SmartFox Sfs(UILayer layer) => (SmartFox)typeof(UILayerSmartfox).GetField("_sfs", Hidden).GetValue(layer);

        // The second player's connection closes with the test too.
        void IDisposable.Dispose()
        {
            // Disconnects and clears the second player first; the Dispose() call then runs the
            // inherited cleanup, since an explicit interface implementation cannot be called by
            // that name.
            second?.Disconnect();
            second = null;
            Dispose();
        }

        [Fact]
        public void TileOpensLobbyListingTheDefaultTablesHighestBetFirst()
        {
            Boot();
            SignIn("demo");
            LLobby lobby = OpenLobby(Sam);

            string screen = Screen();
            Assert.StartsWith("== LLobby", screen);
            Assert.Contains("ID: 1001", screen);
            var bets = lobby.esRoomList.rooms.Select(r => r.esRoomDetail.roomBet).ToList();
            // The bets equal their own descending sort: highest first.
            Assert.Equal(bets.OrderByDescending(b => b), bets);
            // An empty four-seat table.
            Assert.Contains("0/4", screen);
        }

        /// <summary>E2/E3 on a fresh account (100,000 coin): a table or a new room it cannot afford, and
        /// a locked room by number, are refused with the code's popups.</summary>
        [Fact]
        public void FreshAccountIsRefusedAnUnaffordableTableOrRoomAndALockedOne()
        {
            Boot();
            string name = NewAccount().Name;
            SignIn(name);
            LLobby lobby = OpenLobby(Sam);
            var host = SecondPlayer("demo", Sfs(lobby).CurrentZone);
            // The host takes the 100,000 table and locks it, so the fresh account later finds that
            // room locked by number.
            int locked = lobby.esRoomList.rooms.First(r => r.esRoomDetail.roomBet == 100000).room.Id;
            host.Send(new JoinRoomRequest(locked, "", host.LastJoinedRoom.Id));
            RunUntil(() => { host.ProcessEvents(); return host.LastJoinedRoom.Id == locked; }, what: "the host at the table");
            host.Send(new ExtensionRequest("lockGameRoom", new SFSObject(), host.LastJoinedRoom));

            JoinRow(lobby, 50000);
            // The 50,000 table's minimum in the popup is 500,000, ten times its bet.
            Assert.Contains("Bạn không đủ tiền để vào phòng! Cần tối thiểu 500.000 để vào phòng.", Screen());
            Do("click LPopup.ButtonOkClickListener");

            Do("click LLobby.ButtonCreateClickListener");
            WaitLayer<LCreateLobby>();
            Do("select LCreateLobby.dMenu 5");
            Do("click LCreateLobby.ButtonCreateClickListener");
            Assert.Contains("Bạn không đủ tiền để tạo phòng! Cần tối thiểu 500.000 để tạo phòng.", Screen());
            Do("click LPopup.ButtonOkClickListener");
            Do("click LCreateLobby.Close");

            Do("click LLobby.ButtonRefressClickListener");
            // Refreshes until the host's lock shows in the list, pumping the host's events
            // meanwhile.
            RunUntil(() => { host.ProcessEvents(); return lobby.esRoomList.rooms.Any(r => r.room.Id == locked && r.esRoomDetail.isLock); }, what: "the room listed as locked");
            Do("click LLobby.ButtonFindClickListener");
            Do("type LCreateLobby.inputRoomFind " + locked);
            Do("click LCreateLobby.ButtonFindClickListener");
            Assert.Contains("Phòng đang bị khóa. Bạn chỉ vào được phòng khi chủ phòng mời!", Screen());
            // The refused find opened no Sam table.
            Assert.True(UILayerController.Instance.GetLayer<LGameSam>() == null);
        }

        [Fact]
        public void QuickPlaySeatsThePlayerAtAFreeTableWithABot()
        {
            Boot();
            SignIn("demo2");
            OpenLobby(Sam);

            Do("click LLobby.FastPlayClickListener");
            LGameSam game = WaitLayer<LGameSam>();
            // Quick play opens a Sam table; the wait is for another seat, the bot's, to show.
            RunUntil(() => game.uiPlayers.Any(p => p.gameObject.activeSelf), what: "the bot's seat");

            string screen = Screen();
            Assert.StartsWith("== LGameSam", screen);
            Assert.Contains("Số phòng: ", screen);
            Assert.Contains("txtUserName: demo2", screen);
        }

        [Fact]
        public void FindByNumberChecksTheNumberThenJoinFromTheListOpensTheTable()
        {
            Boot();
            SignIn("demo");
            LLobby lobby = OpenLobby(Sam);

            // Empty room number: the code's own notice, nothing sent.
            Do("click LLobby.ButtonFindClickListener");
            WaitLayer<LCreateLobby>();
            Do("click LCreateLobby.ButtonFindClickListener");
            Assert.Contains("Vui lòng không được để trống 'Số phòng'!", Screen());

            // A room the lobby does not know.
            Do("type LCreateLobby.inputRoomFind 999");
            Do("click LCreateLobby.ButtonFindClickListener");
            Assert.Contains("Không tìm được phòng 999.", Screen());
            Do("click LPopup.ButtonOkClickListener");

            JoinRow(lobby, 1000);
            WaitLayer<LGameSam>();
            // The table's bet line shows 1,000 in the game's money format.
            Assert.Contains("Mức cược: 1.000", Screen());
        }

        [Fact]
        public void CreateRoomWithPasswordOpensTheTableAsMaster()
        {
            Boot();
            SignIn("daily1");
            OpenLobby(Sam);

            Do("click LLobby.ButtonCreateClickListener");
            LCreateLobby create = WaitLayer<LCreateLobby>();
            Do("type LCreateLobby.inputPassCreate abc");
            // The password and menu option 2 make a 1,000 table, whose creator becomes captain.
            Do("select LCreateLobby.dMenu 2");
            Do("click LCreateLobby.ButtonCreateClickListener");
            LGameSam game = WaitLayer<LGameSam>();

            Assert.Contains("Mức cược: 1.000", Screen());
            RunUntil(() => game.uiUser.isCaptain, what: "the creator as room master");
        }

        [Fact]
        public void ChatAtTheTableThenLeaveBackToTheLobby()
        {
            LGameSam game = Sit<LGameSam>("demo2", Sam, 5000);
            RunUntil(() => game.uiPlayers.Any(p => p.gameObject.activeSelf), what: "the table's seats");

            // Blank lines are not sent.
            Do("click LGameSam.ButtonChatClickListener");
            Do("type LGameSam.uiGameChatController.inputChat    ");
            Do("click LGameSam.uiGameChatController.ButtonSendClickListener");
            Do("type LGameSam.uiGameChatController.inputChat xin chao ca ban");
            Do("click LGameSam.uiGameChatController.ButtonSendClickListener");
            RunUntil(() => game.uiGameChatController.txtChatContent.text.Contains("xin chao ca ban"), what: "the chat line");
            // One line in the chat: the blank send added none.
            Assert.Equal(1, game.uiGameChatController.txtChatContent.text.Split('\n').Length);

            Do("click LGameSam.ButtonCloseClickListener");
            Assert.Contains("Bạn có muốn rời khỏi phòng chơi không?", Screen());
            Do("click LPopup.ButtonOkClickListener");
            // After the confirm, the lobby lists the table as 0/4 again.
            RunUntil(() => UILayerController.Instance.IsCurrentLayer(UILayerKey.LLobby)
                && Screen().Contains("txtPlayer: <color=#FFFFFF>0/4"), what: "the lobby again");
        }

        [Fact]
        public void SamDealSortDeclareSamAndPlayTheLowestCard()
        {
            LGameSam game = Sit<LGameSam>("demo", Sam, 10000);
            RunUntil(() => game.uiPlayers.Any(p => p.isReady), what: "the bot ready");

            Do("click LGameSam.ButtonStartGame");
            // Ten cards dealt and the Sam declare button shown.
            RunUntil(() => game.uiUser.cards.Count == 10 && game.gButtonBaoSam.activeSelf, what: "the deal");
            // The first press sorts by value: plain ascending ids.
            Do("click LGameSam.ButtonSortClickListener");
            var ids = game.uiUser.cards.Select(c => c.id).ToList();
            Assert.Equal(10, ids.Distinct().Count());
            Assert.Equal(ids.OrderBy(id => id), ids);

            // Declaring Sam gives the declarer the lead.
            Do("click LGameSam.ButtonSamClickListener 1");
            // isMyTurn is private and is read by reflection on each poll.
            var myTurn = typeof(LGameSam).GetField("isMyTurn", Hidden);
            RunUntil(() => (bool)myTurn.GetValue(game) && Screen().Contains("txtSamStatus: Báo sâm"), what: "the Sam declared and my lead");
            // Card 0 is the lowest after the sort.
            Do("click LGameSam.uiUser.cards.0.ButtonCardClickListener");
            // Clearing the selection on the opening lead keeps Finish: a lead cannot be passed.
            Do("click LGameSam.ButtonXepLaiClickListener");
            Assert.True(game.btFinish.gameObject.activeSelf);
            Do("click LGameSam.uiUser.cards.0.ButtonCardClickListener");
            Do("click LGameSam.ButtonFinishClickListener");
            RunUntil(() => game.uiUser.cards.Count == 9, what: "the card played");
            // The card played is ids[0], the lowest, and nine remain.
            Assert.DoesNotContain(ids[0], game.uiUser.cards.Select(c => c.id));
        }

        /// <summary>E8/E9: the player's own turn timer plays for him (the lowest card when leading, else
        /// a pass) against the bot until the game over; his row's money is the server's change.</summary>
        static void PlayOutTheHand<T>(string user, int gameId) where T : LGameSam
        {
            T game = Sit<T>(user, gameId, 1000);
            RunUntil(() => game.uiPlayers.Any(p => p.isReady), what: "the bot ready");
            // The balance before the deal; the game over row's num must be the whole change.
            double before = ServerCoin();
            Do("click " + typeof(T).Name + ".ButtonStartGame");
            // Sam deals 10 cards a seat and offers to declare Sam; Tien Len 13, without.
            int size = game is LGameTLMN ? 13 : 10;
            // Both my hand and the bot's card count show the full deal.
            RunUntil(() => game.uiUser.cards.Count == size && game.uiPlayers.Any(p => p.txtCount.text == size.ToString()), what: "the deal");
            Assert.Equal(size == 10, game.gButtonBaoSam.activeSelf);
            // Frames of 0.25 s game time: the turn timers run out fast.
            RunUntil(() => UILayerController.Instance.GetLayer<LGameOver>() != null, 30, "the game over", 0.25f);

            string screen = Screen();
            Assert.StartsWith("== LGameOver", screen);
            // Single: exactly one row carries this player's display name.
            MGameOverData mine = UILayerController.Instance.GetLayer<LGameOver>().datas.Single(d => d.name == game.uiUser.player.displayName);
            // The hand must settle for a nonzero amount.
            Assert.NotEqual(0, mine.num);
            Assert.Equal(before + mine.num, ServerCoin());
        }

        [Fact]
        public void SamHandPlayedOutByTheTurnTimerEndsInGameOver()
        {
            PlayOutTheHand<LGameSam>("demo2", Sam);
        }

        [Fact]
        public void TienLenHandPlayedOutByTheTurnTimerEndsInGameOver()
        {
            PlayOutTheHand<LGameTLMN>("daily1", TienLen);
        }

        [Fact]
        public void XocDiaBetOnAGateWithinTheTableLimitAndTheBankerThreshold()
        {
            LGameXocDia game = Sit<LGameXocDia>("demo2", XocDia, 1000);
            Assert.Contains("Mức cược: 1K - 100K", Screen());

            // Banker needs maxBet x 20 = 2,000,000; demo2 holds 1,000,000.
            Do("click LGameXocDia.ButtonLamChuongClickListener");
            // Banker needs 100,000 × 20 = 2,000,000, above demo2's 1,000,000.
            Assert.Contains("Cần tồi thiểu 2.000.000 để làm cái.", Screen());
            Do("click LPopup.ButtonOkClickListener");

            RunUntil(() => Screen().Contains("Hãy chọn cửa để đặt"), 30, "the betting state");
            double before = ServerCoin();
            // Chip 4 is 100,000, the table's max, staked on gate 1 and taken by the server at
            // once.
            Do("click LGameXocDia.ButtonChipClickListener 4");
            Do("click LGameXocDia.ButtonGateClickListener 1");
            RunUntil(() => game.uiUser.GetMoneyBeted() == 100000, what: "the bet on the gate");
            Assert.Equal(before - 100000, ServerCoin());
            Assert.Contains("txtCoin: " + Common.ConvertStringMoney(before - 100000), Screen());

            // The round's total may not pass maxBet: neither one more chip nor doubling is sent.
            Do("click LGameXocDia.ButtonChipClickListener 0");
            // One more 1,000 chip would pass 100,000, and doubling would make 200,000; both are
            // refused locally.
            Do("click LGameXocDia.ButtonGateClickListener 0");
            Assert.Contains("Bạn không được đặt cược quá mức cược cho phép!", Screen());
            Do("click LPopup.ButtonOkClickListener");
            Do("click LGameXocDia.ButtonDatGapDoiClickListener");
            Assert.Contains("Bạn không được đặt cược quá mức cược cho phép!", Screen());
            // Half a second for any request to arrive; the balance is still down by only 100,000.
            EngineLoop.Run(0.5f);
            Assert.Equal(before - 100000, ServerCoin());
        }
    
        /// <summary>E11: last round's chips repeated as one sum, drawn back as the fewest chips, then doubled.</summary>
        [Fact]
        public void XocDiaRepeatsLastRoundsStakeSplitIntoChipsThenDoublesIt()
        {
            LGameXocDia game = Sit<LGameXocDia>("demo2", XocDia, 1000);
            WatchResults(game);
            // Counts bettingState answers on the layer's connection; the first one opens a round
            // for betting.
            int bettings = 0;
            Sfs(game).AddEventListener(SFSEvent.EXTENSION_RESPONSE, e =>
            {
                if (((ISFSObject)e.Params["params"]).GetUtfString("command") == "bettingState") bettings++;
            });
            RunUntil(() => bettings > 0, 30, "the betting state");
            // Chip 0 (1,000) twice and chip 1 (5,000) once, all on gate 1: 7,000.
            Do("click LGameXocDia.ButtonChipClickListener 0");
            Do("click LGameXocDia.ButtonGateClickListener 1");
            Do("click LGameXocDia.ButtonGateClickListener 1");
            Do("click LGameXocDia.ButtonChipClickListener 1");
            Do("click LGameXocDia.ButtonGateClickListener 1");
            RunUntil(() => game.uiUser.GetMoneyBeted() == 7000, what: "three chips on odd");
            // The round's result has come and the next round's betting has started.
            RunUntil(() => results != null && bettings > 1, 30, "the next round's betting");

            double before = ServerCoin();
            // Repeating sends the 7,000 as one sum; the seat draws it as 5,000 + 1,000 + 1,000,
            // largest first.
            Do("click LGameXocDia.ButtonDatLaiClickListener");
            RunUntil(() => game.uiUser.GetMoneyBeted() == 7000, what: "the repeated stake");
            Assert.Equal(new[] { 5000, 1000, 1000 }, game.uiUser.gateChips[1].Select(c => c.value));
            RunUntil(() => game.xdGates[1].txtPlayerCoin.text == "7K", what: "the gate's total");
            // Doubling twice goes 7,000 to 14,000 to 28,000, with the gate's text in K.
            Do("click LGameXocDia.ButtonDatGapDoiClickListener");
            RunUntil(() => game.uiUser.GetMoneyBeted() == 14000, what: "the doubled stake");
            RunUntil(() => game.xdGates[1].txtPlayerCoin.text == "14K", what: "the gate's total");
            // Doubled again, the gate holds more chips than its maxChip; all of them count.
            Do("click LGameXocDia.ButtonDatGapDoiClickListener");
            RunUntil(() => game.uiUser.GetMoneyBeted() == 28000, what: "the stake doubled again");
            RunUntil(() => game.xdGates[1].txtPlayerCoin.text == "28K", what: "the gate's total");
            // The server took all 28,000.
            Assert.Equal(before - 28000, ServerCoin());
        }

        [Fact]
        public void XocDiaBankerRefundsAGateAndSettlesTheRoundWithAPlayer()
        {
            LGameXocDia game = Sit<LGameXocDia>("demo", XocDia, 1000);
            WatchResults(game);
            var guest = SecondPlayer("demo2", Sfs(game).CurrentZone);
            bool betting = false;
            guest.AddEventListener(SFSEvent.EXTENSION_RESPONSE, e =>
            {
                string cmd = ((ISFSObject)e.Params["params"]).GetUtfString("command");
                // betting is true after a bettingState and false after a refundState, so it tracks
                // whether bets are open.
                if (cmd == "bettingState" || cmd == "refundState") betting = cmd == "bettingState";
            });
            // The guest joins my table from the Lobby room.
            guest.Send(new JoinRoomRequest(Sfs(game).LastJoinedRoom.Id, "", guest.LastJoinedRoom.Id));

            // The bank passes to me from the next round; the guest stakes on even and odd.
            Do("click LGameXocDia.ButtonLamChuongClickListener");
            // Waits for my banker panel and open betting, pumping the guest's events.
            RunUntil(() => { guest.ProcessEvents(); return game.uiNhaCai.gameObject.activeSelf && betting; }, 20, "my bank and its betting");
            double before = ServerCoin(), guestBefore = ServerCoin(secondToken);
            // The guest stakes 1,000 on gate 0 and 1,000 on gate 1 with raw bet requests.
            foreach (int gate in new[] { 0, 1 })
            {
                var bet = new SFSObject();
                bet.PutInt("betType", gate);
                bet.PutInt("betValue", 1000);
                guest.Send(new ExtensionRequest("bet", bet, guest.LastJoinedRoom));
            }
            // The guest's seat on my screen, found by user name.
            PlayerInGameXocDia seat = game.uiPlayers.First(p => p.gameObject.activeSelf && p.userInfo.userName == guest.MySelf.Name);
            RunUntil(() => { guest.ProcessEvents(); return game.btRefundChan.gameObject.activeSelf && seat.gateChips.Count == 2; }, what: "the refund buttons");
            Do("click LGameXocDia.ButtonRefundClickListener 0");
            // The guest's seat still holds its odd chip for the result.
            RunUntil(() => { guest.ProcessEvents(); return !seat.gateChips.ContainsKey(0); }, what: "the even stake refunded");
            Assert.Equal(new[] { 1000 }, seat.gateChips[1].Select(c => c.value));
            RunUntil(() => { guest.ProcessEvents(); return results != null; }, what: "the result");

            // Even was refunded: only the odd stake is settled, between the guest and me.
            double change = results.Contains(1) ? -1000 : 1000;
            Assert.Equal(before + change, ServerCoin());
            Assert.Equal(guestBefore - change, ServerCoin(secondToken));
            RunUntil(() => Screen().Contains("txtCoin: " + Common.ConvertStringMoney(before + change)), what: "my balance shown");
        }

        [Fact]
        public void BauCuaCancelGivesTheStakesBackAndTheRoundPaysOncePerMatchingDie()
        {
            LGameBauCua game = Sit<LGameBauCua>("demo", BauCua, 1000);
            WatchResults(game);
            RunUntil(() => Screen().Contains("Hãy chọn cửa để đặt"), 30, "the betting state");
            double before = ServerCoin();
            // Chip 1 (5,000) on gates 5 and 2: 10,000 taken, all of it given back by the cancel.
            Do("click LGameBauCua.ButtonChipClickListener 1");
            Do("click LGameBauCua.ButtonGateClickListener 5");
            Do("click LGameBauCua.ButtonGateClickListener 2");
            RunUntil(() => game.uiUser.GetMoneyBeted() == 10000, what: "two bets");
            Assert.Equal(before - 10000, ServerCoin());
            Do("click LGameBauCua.ButtonHuyCuocClickListener");
            RunUntil(() => game.uiUser.GetMoneyBeted() == 0, what: "the bets cancelled");
            Assert.Equal(before, ServerCoin());

            // More chips on one gate than its maxChip, then doubled: the gate shows their sum.
            Do("click LGameBauCua.ButtonChipClickListener 0");
            // Ten 1,000 chips on gate 3.
            for (int i = 0; i < 10; i++) Do("click LGameBauCua.ButtonGateClickListener 3");
            RunUntil(() => game.uiUser.GetMoneyBeted() == 10000, what: "ten chips on one gate");
            Do("click LGameBauCua.ButtonDatGapDoiClickListener");
            RunUntil(() => game.uiUser.GetMoneyBeted() == 20000, what: "the doubled stake");
            RunUntil(() => game.bcGates[3].txtPlayerCoin.text == "20K", what: "the gate's total");
            RunUntil(() => results != null, what: "the dice");
            // A hit pays the stake back plus one stake per die on gate 3. Example: two dice on 3
            // give before - 20,000 + 60,000 = before + 40,000; none gives before - 20,000.
            int matches = results.Count(d => d == 3);
            double after = before - 20000 + (matches > 0 ? 20000 * (matches + 1) : 0);
            Assert.Equal(after, ServerCoin());
            RunUntil(() => Screen().Contains("txtCoin: " + Common.ConvertStringMoney(after)), what: "the balance shown");
        }

        [Fact]
        public void KickedByTheHostBackToTheLobbyThenALostConnectionBackToLogin()
        {
            Boot();
            SignIn("demo");
            LLobby lobby = OpenLobby(Sam);
            var host = SecondPlayer("demo2", Sfs(lobby).CurrentZone);
            int roomId = lobby.esRoomList.rooms.First(r => r.esRoomDetail.roomBet == 2000).room.Id;
            host.Send(new JoinRoomRequest(roomId, "", host.LastJoinedRoom.Id));
            RunUntil(() => { host.ProcessEvents(); return host.LastJoinedRoom.Id == roomId; }, what: "the host at the table");
            JoinRow(lobby, 2000);
            LGameSam game = WaitLayer<LGameSam>();
            RunUntil(() => { host.ProcessEvents(); return host.LastJoinedRoom.UserCount == 2 && game.uiPlayers.Any(p => p.gameObject.activeSelf); }, what: "both seated");

            var kick = new SFSObject();
            kick.PutUtfString("userName", game.uiUser.player.userName);
            // Cleared so the wait below sees the list sent after the kick.
            lobby.esRoomList = null;
            // The kick names the seated player's user name.
            host.Send(new ExtensionRequest("kickUser", kick, host.LastJoinedRoom));
            RunUntil(() => Screen().StartsWith("== LPopup\n  txtTitle: THÔNG BÁO\n  txtMessage: Bạn bị chủ phòng mời ra khỏi bàn"), what: "the kick");
            Do("click LPopup.ButtonOkClickListener");
            RunUntil(() => { host.ProcessEvents(); return host.LastJoinedRoom.UserCount == 1 && lobby.esRoomList != null && UILayerController.Instance.IsCurrentLayer(UILayerKey.LLobby); }, what: "back in the lobby's list");

            JoinRow(lobby, 1000);
            game = WaitLayer<LGameSam>();
            // Dropping the table's connection from the client side brings up the lost-connection
            // popup, whose OK leads to login.
            Sfs(game).Disconnect();
            RunUntil(() => Screen().Contains("Mất kết nối đến máy chủ! Xin vui lòng đăng nhập lại!"), what: "the lost connection");
            Do("click LPopup.ButtonOkClickListener");
            RunUntil(() => UILayerController.Instance.IsCurrentLayer(UILayerKey.LLogin), what: "the login layer");
        }

        [Fact]
        public void MauBinhHandSubmittedEndsInGameOverWithTheServersMoney()
        {
            LGameMauBinh game = Sit<LGameMauBinh>("demo", MauBinh, 1000);
            RunUntil(() => game.uiPlayers.Any(p => p.isReady), what: "the bot ready");

            Do("click LGameMauBinh.ButtonStartGame");
            RunUntil(() => game.gGroupCardSort.activeSelf, what: "the deal");
            // Sort and submit once; the re-arrange button then shows.
            Do("click LGameMauBinh.ButtonSortClickListener");
            Do("click LGameMauBinh.ButtonFinishClickListener");
            RunUntil(() => game.gButtonXepLai.activeSelf, what: "the hand submitted");
            // Reopened, the hand is laid in the slots last card first and submitted.
            Do("click LGameMauBinh.ButtonXepLaiClickListener");
            RunUntil(() => game.gButtonFinish.activeSelf, what: "the hand reopened");
            // The hand as now laid, reversed: the order the cards are clicked in below.
            var reversed = game.uiUser.cards.Select(c => c.id).Reverse().ToArray();
            // Thirteen cards, clicked from index 12 down to 0.
            for (int i = 12; i >= 0; i--) Do("click LGameMauBinh.uiUser.cards." + i + ".ButtonCardClickListener");
            Do("click LGameMauBinh.ButtonFinishClickListener");
            RunUntil(() => game.gButtonXepLai.activeSelf, what: "the reversed hand submitted");
            // Re-arranging reopens the hand; finishing again submits the same arrangement.
            Do("click LGameMauBinh.ButtonXepLaiClickListener");
            RunUntil(() => game.gButtonFinish.activeSelf, what: "the hand reopened");
            Do("click LGameMauBinh.ButtonFinishClickListener");
            // After reopening and finishing without changes, the submitted ids are still the
            // reversed order.
            Assert.Equal(reversed, (int[])typeof(LGameMauBinh).GetField("idCardSelecteds", Hidden).GetValue(game));
            RunUntil(() => UILayerController.Instance.GetLayer<LGameOver>() != null, 30, "the game over");

            string screen = Screen();
            Assert.StartsWith("== LGameOver", screen);
            // The row shows the name with a colored, signed chi count.
            Assert.Matches("txtName: demo <color=#[0-9A-F]+>\\([+-]?[0-9]+ chi\\)</color>", screen);
            double after = ServerCoin();
            // The balance the client holds and shows catches up with the server's.
            RunUntil(() => Database.Instance.UserInfo().coin == after, what: "the balance");
            Assert.Contains("txtCoin: " + Common.ConvertStringMoney(after), Screen());
        }

        /// <summary>E8/E10 white win: the server's stacked deal gives the first seat a natural win; the
        /// white-win layer shows it, the game over follows, and the winner's row is the server's money.</summary>
        static void WhiteWin(string layer, int[] stack, string title, int bets, string me)
        {
            double before = ServerCoin();
            // The stacked deal is set just before the start and cleared in finally, so later deals
            // on the shared server are unstacked even if the wait fails.
            StartServer().stack_next_deal = stack;
            try
            {
                Do("click " + layer + ".ButtonStartGame");
                // ?. lets the wait poll before the white-win layer exists.
                RunUntil(() => UILayerController.Instance.GetLayer<LWhiteWin>()?.txtTitle.text == title, 30, "the white win");
            }
            finally
            {
                StartServer().stack_next_deal = null;
            }
            RunUntil(() => UILayerController.Instance.GetLayer<LGameOver>() != null, 30, "the game over");
            var datas = UILayerController.Instance.GetLayer<LGameOver>().datas;
            // The winner's num is the white win's bets times the 1,000 table bet: 24 × 1,000 =
            // 24,000 for the dragon, 20 × 1,000 = 20,000 for four twos.
            Assert.Contains(datas, d => d.num == bets * 1000);
            Assert.Equal(before + datas.Single(d => d.name == me).num, ServerCoin());
        }

        [Fact]
        public void MauBinhDragonDealtIsAWhiteWinOf24Chi()
        {
            LGameMauBinh game = Sit<LGameMauBinh>("demo", MauBinh, 1000);
            RunUntil(() => game.uiPlayers.Any(p => p.isReady), what: "the bot ready");
            // 3 to 2, one of each rank in two suits: a dragon (Sảnh rồng, 24 chi).
            WhiteWin("LGameMauBinh", Enumerable.Range(0, 13).Select(r => r * 4 + r % 2).ToArray(), "SẢNH RỒNG", 24, game.uiUser.player.displayName);
        }

        [Fact]
        public void SamFourTwosDealtIsAWhiteWinOf20Bets()
        {
            LGameSam game = Sit<LGameSam>("demo2", Sam, 1000);
            RunUntil(() => game.uiPlayers.Any(p => p.isReady), what: "the bot ready");
            // 48 to 51 are the four 2s (rank 12); 0, 4, 8, 13, 17 and 21 are one each of 3 to 8.
            WhiteWin("LGameSam", new[] { 48, 49, 50, 51, 0, 4, 8, 13, 17, 21 }, "TỨ QUÝ HEO", 20, game.uiUser.player.displayName);
        }
    
        [Fact]
        public void FilterByBetListsOnlyThatBetAndClearingListsAllAgain()
        {
            Boot();
            SignIn("demo2");
            LLobby lobby = OpenLobby(Sam);
            int all = lobby.esRoomList.rooms.Count;

            Do("click LLobby.ButtonFillterClickListener");
            LFillterLobby filter = WaitLayer<LFillterLobby>();
            // No filter set: the none marker shows.
            Assert.True(filter.gNone.activeSelf);
            Do("select LFillterLobby.dMenu 0");
            // Option 0 is chosen and the change handler called by hand, which shows the bet menu.
            Do("click LFillterLobby.OnDropdownMenuChange LFillterLobby.dMenu");
            Assert.True(filter.dBet.gameObject.activeSelf);
            Do("select LFillterLobby.dBet 3");
            // Bet option 3 reads 5,000 in money format.
            Assert.Equal("5.000", filter.dBet.captionText.text);
            // Cleared so the wait below sees the filtered list.
            lobby.esRoomList = null;
            Do("click LFillterLobby.ButtonFillterClickListener");
            RunUntil(() => lobby.esRoomList != null, what: "the filtered list");
            Assert.NotEmpty(lobby.esRoomList.rooms);
            Assert.All(lobby.esRoomList.rooms, r => Assert.Equal(5000, r.esRoomDetail.roomBet));
            // The filter's bet is saved per game in local data.
            Assert.Equal(5000, Database.Instance.dLocal.GetLobbyFillter(Sam).roomBet);

            Do("click LLobby.ButtonFillterClickListener");
            WaitLayer<LFillterLobby>();
            Do("click LFillterLobby.ButtonClearFillterClickListener");
            // Clearing brings back the full count read at the start.
            RunUntil(() => lobby.esRoomList.rooms.Count == all, what: "the whole list");
        }
    
        [Fact]
        public void HostLocksTheRoomViewsAPlayerAndKicksTheBot()
        {
            LGameSam game = Sit<LGameSam>("demo", Sam, 50000);
            RunUntil(() => game.uiPlayers.Any(p => p.isReady), what: "the bot ready");
            // At a 50,000 table demo sits as captain with the bot.
            Assert.True(game.uiUser.isCaptain);

            Do("click LGameSam.ButtonLockClickListener");
            Room room = Sfs(game).LastJoinedRoom;
            // The lock shows in the room's roomDetails variable.
            RunUntil(() => room.GetVariable("roomDetails").GetSFSObjectValue().GetBool("isLock"), what: "the room locked");

            // The first active seat, the bot's.
            int seat = game.uiPlayers.FindIndex(p => p.gameObject.activeSelf);
            Do("click LGameSam.uiPlayers." + seat + ".ButtonInfoClickListener");
            // E7: the player's profile from the seat.
            Do("click LGameSam.uiPlayers." + seat + ".uiUserInfo.ButtonInfoClickListener");
            string profile = Screen();
            Assert.StartsWith("== LUserPlayingInfo", profile);
            Assert.Contains("txtName: Tên: " + game.uiPlayers[seat].userInfo.displayName, profile);
            Assert.Contains("txtMoney: Tiền GO: 10.000.000", profile);
            Do("click LUserPlayingInfo.Close");
            Do("click LGameSam.uiPlayers." + seat + ".uiUserInfo.ButtonKickClickListener");
            Assert.Contains("ra khỏi phòng chơi không?", Screen());
            Do("click LPopup.ButtonOkClickListener");
            RunUntil(() => !game.uiPlayers[seat].gameObject.activeSelf, what: "the seat emptied");
            // The kicked seat is hidden and the room holds me alone.
            Assert.Equal(1, room.UserCount);
        }
    
        /// <summary>Card id = rank * 4 + suit, rank 0 = 3 ... 11 = A, 12 = 2.</summary>
        static List<CardItem> Hit(params int[] ids)
        {
            // Bare CardItems with only their id set, for the rule checks.
            return ids.Select(id => { var c = new GameObject("card").AddComponent<CardItem>(); c.id = id; return c; }).ToList();
        }

        [Fact]
        public void SamPlaysAreCheckedByKindSizeAndTopRank()
        {
            // Classifies ids with Common's own rules.
            TypeCards Kind(params int[] ids) => Common.GetTypeCardsLogic(ids.ToList());
            var table = new List<int> { 9 };       // a single 5
            Assert.True(Common.CheckSamLogic(table, Hit(12), TypeCards.Coc, false));   // 6 beats 5
            Assert.False(Common.CheckSamLogic(table, Hit(4), TypeCards.Coc, false));   // 4 does not
            Assert.False(Common.CheckSamLogic(table, Hit(12, 13), TypeCards.Coc, false)); // a pair on a single
            Assert.False(Common.CheckSamLogic(table, Hit(), TypeCards.Coc, true));     // nothing chosen
            Assert.True(Common.CheckSamLogic(table, Hit(12, 13), TypeCards.Coc, true)); // any play leads

            Assert.Equal(TypeCards.None, Kind(0, 4));
            Assert.Equal(TypeCards.Sanh, Kind(48, 0, 4));      // 2-3-4
            Assert.Equal(TypeCards.Sanh, Kind(44, 48, 0));     // A-2-3
            Assert.Equal(TypeCards.None, Kind(36, 40, 44, 48)); // Q-K-A-2
            Assert.Equal(TypeCards.BaDoiThong, Kind(0, 1, 4, 5, 8, 9));

            // A straight is ranked by its top card, with a low 2 under the 3: 2-3-4 loses to 3-4-5.
            var low = new List<int> { 48, 0, 4 };
            Assert.True(Common.CheckSamLogic(low, Hit(1, 5, 9), TypeCards.Sanh, false));
            // Four of a kind beats a single 2, and only a 2.
            Assert.True(Common.CheckSamLogic(new List<int> { 50 }, Hit(0, 1, 2, 3), TypeCards.Coc, false));
            Assert.False(Common.CheckSamLogic(new List<int> { 47 }, Hit(0, 1, 2, 3), TypeCards.Coc, false));
        }
    
        [Fact]
        public void HostInvitesAPlayerOfTheLobby()
        {
            LGameSam game = Sit<LGameSam>("demo", Sam, 2000);
            RunUntil(() => game.uiUser.isCaptain, what: "the room master");
            // The guest waits in sam_1's Lobby, where the invite list finds it.
            var guest = SecondPlayer("demo2", "sam_1");
            Sfs2X.Entities.Invitation.Invitation invitation = null;
            // Captures the invitation when the guest's events are pumped.
            guest.AddEventListener(SFSEvent.INVITATION, e => invitation = (Sfs2X.Entities.Invitation.Invitation)e.Params["invitation"]);

            Do("click LGameSam.ButtonInviteClickListener");
            LInviteGame invite = WaitLayer<LInviteGame>();
            Assert.Contains("txtName: demo2", Screen());
            // Ticks the first listed player, then sends.
            Do("click LInviteGame.scroll.content.0.gameObject.UILInviteGame.ButtonInviteClickListener");
            Do("click LInviteGame.ButtonInviteClickListener");
            RunUntil(() => { guest.ProcessEvents(); return invitation != null; }, what: "the invitation");
            Assert.Equal(game.uiUser.userInfo.userName, invitation.Params.GetUtfString("userName"));
            // The invitation names me and my room number.
            Assert.Equal(game.txtSoPhong.text, "Số phòng: " + invitation.Params.GetInt("roomId"));
        }
    
        [Fact]
        public void InvitationInTheLobbyTakesThePlayerToTheTable()
        {
            Boot();
            SignIn("demo");
            LLobby lobby = OpenLobby(Sam);
            var guest = SecondPlayer("demo2", "sam_1");
            // My own user as the guest's connection sees it, found by my uid, my SmartFox login
            // name.
            User me = guest.LastJoinedRoom.UserList.First(u => u.Name == Database.Instance.UserInfo().uid);
            int roomId = lobby.esRoomList.rooms.First(r => r.esRoomDetail.roomBet == 2000).room.Id;
            guest.Send(new JoinRoomRequest(roomId, "", guest.LastJoinedRoom.Id));
            RunUntil(() => { guest.ProcessEvents(); return guest.LastJoinedRoom.Id == roomId; }, what: "the guest at the table");

            var data = new SFSObject();
            data.PutUtfString("avatar", "");
            data.PutUtfString("userName", guest.MySelf.Name);
            data.PutUtfString("displayName", "demo2");
            data.PutUtfString("roomBet", "2000");
            data.PutInt("roomId", roomId);
            data.PutUtfString("roomName", "sam_1_sam_2");
            data.PutUtfString("message", "Làm ván giải trí nào!");
            data.PutUtfString("roomPass", "");
            data.PutUtfString("gameType", "Hiện bài");
            data.PutInt("minMoneyJoin", 20000);
            // Invites only me, with 20 seconds to answer.
            guest.Send(new Sfs2X.Requests.Game.InviteUsersRequest(new List<object> { me }, 20, data));

            LInviteLobby invite = WaitLayer<LInviteLobby>();
            string screen = Screen();
            Assert.Contains("txtRoomId: Số phòng: " + roomId, screen);
            Assert.Contains("txtRoomMess: Tin nhắn: Làm ván giải trí nào!", screen);
            Do("click LInviteLobby.ButtonJoinRoomClickListener");
            LGameSam game = WaitLayer<LGameSam>();
            RunUntil(() => game.uiPlayers.Any(p => p.gameObject.activeSelf && p.player.userName == guest.MySelf.Name), what: "the inviter's seat");
            Assert.Contains("Số phòng: " + roomId, Screen());
            Assert.False(game.uiUser.isCaptain);
        }
    
        [Fact]
        public void LockedRowAsksForThePasswordAndAWrongOneIsRefused()
        {
            Boot();
            SignIn("demo");
            LLobby lobby = OpenLobby(Sam);
            var host = SecondPlayer("demo2", "sam_1");
            var details = new SFSObject();
            details.PutUtfString("roomName", "mat khau");
            details.PutUtfString("roomPass", "abc");
            details.PutLong("roomBet", 1000);
            details.PutBool("hasPass", true);
            var settings = new Sfs2X.Requests.RoomSettings("sam_pass_1") { GroupId = "sam", Password = "abc", IsGame = true, MaxUsers = 4 };
            settings.Variables = new List<Sfs2X.Entities.Variables.RoomVariable> { new Sfs2X.Entities.Variables.SFSRoomVariable("roomDetails", details) };
            settings.Extension = new Sfs2X.Requests.RoomExtension("sam", "SamExtension");
            // The host creates the passworded Sam room with its roomDetails variable and the Sam
            // extension, joins it and leaves the Lobby.
            host.Send(new CreateRoomRequest(settings, true, host.LastJoinedRoom));
            RunUntil(() => { host.ProcessEvents(); return host.LastJoinedRoom.Name == "sam_pass_1"; }, what: "the host's room");

            Do("click LLobby.ButtonRefressClickListener");
            RunUntil(() => lobby.esRoomList.rooms.Any(r => r.room.Name == "sam_pass_1"), what: "the room listed");
            int roomId = host.LastJoinedRoom.Id;
            var row = lobby.scroll.content.GetChild(Row(roomId)).GetComponent<UILLobby>();
            // The row shows the lock icon.
            Assert.True(row.gLock.activeSelf);
            Do("click LLobby.scroll.content." + Row(roomId) + ".gameObject.UILLobby.ButtonJoinRoomClickListener");
            WaitLayer<LCreateLobby>();
            // The locked row opens the find layer with the room number filled in.
            Assert.Contains("[inputRoomFind] Phòng: " + roomId, Screen());

            Do("type LCreateLobby.inputPassFind sai");
            Do("click LCreateLobby.ButtonFindClickListener");
            // A wrong password is refused by the server with its own popup.
            RunUntil(() => Screen().Contains("Sai mật khẩu phòng!"), what: "the refusal");
            Do("click LPopup.ButtonOkClickListener");

            Do("click LLobby.scroll.content." + Row(roomId) + ".gameObject.UILLobby.ButtonJoinRoomClickListener");
            WaitLayer<LCreateLobby>();
            Do("type LCreateLobby.inputPassFind abc");
            Do("click LCreateLobby.ButtonFindClickListener");
            WaitLayer<LGameSam>();
            // The right password opens that table.
            Assert.Contains("Số phòng: " + roomId, Screen());
        }
    }
}
