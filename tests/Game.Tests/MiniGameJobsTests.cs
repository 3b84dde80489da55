/*
 * Plays the mini games from the floating menu and checks each bet against the server's balance
 * (ServerCoin) and the local one (ClientCoin). OpenMini boots a new account and opens a game from
 * MenuMiniGame. OpenTaiXiu does not boot, so its callers boot or sign in first. Private game state
 * is read through Field, and RunUntil runs frames until server answers or phase changes arrive.
 * The last two tests drive ESTaiXiu and the answer models directly, with no UI or server.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The mini games (issue 9): Tai Xiu and its chat, Mini Poker, Cao Thap, Dao Mo, Lucky
    /// Spin, Da Quy, their histories and ranks, played from the floating menu.</summary>
    public class MiniGameJobsTests : GameWorld
    {
        /// <summary>
        /// Local balance, compared with ServerCoin after each settlement.
        /// </summary>
        static double ClientCoin => Database.Instance.UserInfo().coin;

        /// <summary>Opens Tai Xiu from the floating menu of the signed-in player.</summary>
        static LGameTaiXiu OpenTaiXiu()
        {
            // The bubble's first countdown poll tells it the player is signed in.
            RunUntil(() => Field<ESTaiXiu>(MenuMiniGame.Instance, "esTaiXiu").isLogin, what: "the first Tai Xiu poll");
            Do("click MenuMiniGame.ButtonGameTaiXiu");
            RunUntil(() => Layer<LGameTaiXiu>() != null, what: "the Tai Xiu layer");
            return Layer<LGameTaiXiu>();
        }

        /// <summary>
        /// Each call runs BootNewAccount first, so every test using it plays on a new account; T is
        /// the layer the button must open.
        /// </summary>
        static T OpenMini<T>(string button) where T : UILayer
        {
            BootNewAccount();
            Do("click MenuMiniGame." + button);
            RunUntil(() => Layer<T>() != null, what: typeof(T).Name);
            return Layer<T>();
        }

        [Fact]
        public void TaiXiuBetOnTaiIsSettledWhenTheRoundEnds()
        {
            BootNewAccount();
            LGameTaiXiu tx = OpenTaiXiu();
            ESTaiXiu es = Field<ESTaiXiu>(tx, "esTaiXiu");
            // A freshly opened table holds 20 past results.
            Assert.Equal(20, es.histories.Count);
            // More than 2.5 s of betting must remain, so the bet and its answer land inside the
            // phase.
            RunUntil(() => es.gameState == "betting" && es.GetCountDown() > 2.5f, 30, "a betting phase");
            string round = es.vanId;
            Assert.Contains("txtId: #" + round, Screen());
            double before = ServerCoin();
            var earlier = Field<ESTaiXiuWebResult>(tx, "esResult");

            // Picks gate 1 and a 10,000 chip, which shows as 10.000 in that gate's input.
            Do("click LGameTaiXiu.ButtonGateClickListener 1");
            Do("click LGameTaiXiu.xoKeyboard.ButtonMoneyClickListener 10000");
            Assert.Equal("10.000", tx.txtTaiInput.text);
            Do("click LGameTaiXiu.xoKeyboard.ButtonDongYClickListener");
            RunUntil(() => tx.txtTaiMoneyMe.text == "10.000", what: "the bet shown");
            Assert.Equal(before - 10000, ServerCoin());
            Assert.Equal(before - 10000, ClientCoin);

            // The result must be a new object, not the one held before the bet, so a reference
            // check picks out this round's result.
            RunUntil(() => es.gameState == "gameOver" && Field<ESTaiXiuWebResult>(tx, "esResult") != earlier, 20, "the result");
            var result = Field<ESTaiXiuWebResult>(tx, "esResult");
            Assert.Equal(round, es.histories[0].id);
            Assert.Equal(20, es.histories.Count);
            Assert.InRange(result.refundBido, 0, 10000);
            // Only a total above 10 pays, twice the part of the bet not refunded. For example, a
            // refund of 4,000 at point 12 wins 12,000, ending at before + 6,000.
            Assert.Equal(es.point > 10 ? 2 * (10000 - result.refundBido) : 0, result.winAmount);
            Assert.Equal(before - 10000 + result.refundBido + result.winAmount, ServerCoin());

            // The next round starts without this round's result, to wait for its own.
            RunUntil(() => es.gameState == "betting", 30, "the next round");
            Assert.Null(Field<ESTaiXiuWebResult>(tx, "esResult"));
        }

        [Fact]
        public void TaiXiuBetRefusedOutOfPhaseOrShortOfCoins()
        {
            BootNewAccount();
            LGameTaiXiu tx = OpenTaiXiu();
            ESTaiXiu es = Field<ESTaiXiu>(tx, "esTaiXiu");
            // A bet outside betting is refused with a notice.
            RunUntil(() => es.gameState == "refun" || es.gameState == "gameOver", 30, "the end of betting");
            double before = ServerCoin();
            Do("click LGameTaiXiu.xoKeyboard.ButtonMoneyClickListener 1000");
            Do("click LGameTaiXiu.xoKeyboard.ButtonDongYClickListener");
            Assert.Equal("Đã hết thời gian đặt cửa", tx.txtNotify.text);

            RunUntil(() => es.gameState == "betting" && es.GetCountDown() > 1f, 30, "a betting phase");
            // Nine 9s make 999,999,999, more than the account holds. The refusal happens with no
            // request in flight, and the server balance is unchanged across both attempts.
            for (int i = 0; i < 9; i++) Do("click LGameTaiXiu.xoKeyboard.ButtonNumberClickListener 9");
            Do("click LGameTaiXiu.xoKeyboard.ButtonDongYClickListener");
            Assert.Equal("Không đủ tiền", tx.txtNotify.text);
            Assert.False(UILayerController.Instance.IsLoading);
            Assert.Equal(before, ServerCoin());
        }

        [Fact]
        public void TaiXiuChatRelaysToEveryOpenChatAndIgnoresEmptyText()
        {
            Boot();
            SignIn("demo");
            LGameTaiXiu tx = OpenTaiXiu();
            Do("click LGameTaiXiu.ButtonChatClickListener");
            RunUntil(() => Field<bool>(tx.uiChat, "isLoadHistory"), what: "the chat history");

            // A second socket on the chat link listens as another client. Its receive starts
            // before anything is sent, so the first relayed message is caught.
            using var other = new ClientWebSocket();
            other.ConnectAsync(new Uri(Database.Instance.serverSetting.all_link.chattaixiu), CancellationToken.None).Wait();
            var buffer = new byte[8192];
            var received = other.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);

            // A text of spaces is sent first and must not be relayed: the first frame received has
            // to carry chao ca nha.
            Do("type LGameTaiXiu.uiChat.inputChat    ");
            Do("click LGameTaiXiu.uiChat.OnButtonSendClickListener");
            Do("type LGameTaiXiu.uiChat.inputChat chao ca nha");
            Do("click LGameTaiXiu.uiChat.OnButtonSendClickListener");
            Assert.Equal("", tx.uiChat.inputChat.text);
            // A second one at once: both come back before the next frame, and both show.
            Do("type LGameTaiXiu.uiChat.inputChat lan hai");
            Do("click LGameTaiXiu.uiChat.OnButtonSendClickListener");

            Assert.True(received.Wait(5000));
            string frame = Encoding.UTF8.GetString(buffer, 0, received.Result.Count);
            // The frame holds the event name, the sender, the vipIndex prefixed to the text, and a
            // time stamp last. Everything up to the last comma is compared here, and the time
            // stamp is compared below against the first queued item's Create.
            Assert.Equal("42[\"updatechat\",\"demo\",\"" + Database.Instance.UserInfo().vipIndex + "chao ca nha\"", frame.Substring(0, frame.LastIndexOf(',')));
            var queued = Field<ConcurrentQueue<ESTaiXiuWebChatItem>>(tx.uiChat, "newChatItems");
            // The queue is polled with SpinWait, without running frames, so both messages are seen
            // queued before any frame takes them.
            Assert.True(SpinWait.SpinUntil(() => queued.Count == 2, 5000));
            ESTaiXiuWebChatItem first = queued.First();
            Assert.Equal(frame.Substring(frame.LastIndexOf(',')), ",\"" + first.Create + "\"]");
            RunUntil(() => Screen().Contains("[demo]: </color>chao ca nha") && Screen().Contains("[demo]: </color>lan hai"), what: "both messages back in the chat");
        }

        [Fact]
        public void MiniPokerSpinShowsTheHandAndSettles()
        {
            LGameMiniPoker mp = OpenMini<LGameMiniPoker>("ButtonGamePocker");
            // Bet level 1 costs 1,000, as the settlement check shows.
            Do("click LGameMiniPoker.ButtonBetClickListener 1");
            double before = ServerCoin();
            Do("click LGameMiniPoker.ButtonPlayClickListener");
            RunUntil(() => Field<bool>(mp, "spinning"), what: "the deal");
            // Closing during the deal is refused with a wait message.
            Do("click LGameMiniPoker.ButtonCloseClickListener");
            Assert.Contains("Vui lòng đợi lượt quay kết thúc!", Screen());
            RunUntil(() => !Field<bool>(mp, "spinning"), what: "the reveal");

            var data = Field<MMiniPokerData>(mp, "mData");
            List<int> ids = data.GetListItem();
            // The deal has five distinct cards, and their face texts match the Cao Thap card
            // string of the same ids, in order.
            Assert.Equal(5, ids.Distinct().Count());
            Assert.Equal(Common.GetStringCardIdCaoThap(ids), string.Join(" ", mp.cards.Select(c => c.card.txtId.text + c.card.txtType.text)));
            Assert.StartsWith(data.msg, mp.txtStatus.text);
            Assert.Equal(before - 1000 + data.moneyAdd, ServerCoin());
            Assert.Equal(ServerCoin(), ClientCoin);

            Do("click LGameMiniPoker.ButtonHistoryClickListener");
            RunUntil(() => Screen().Contains("txtDes: " + data.msg), what: "the history row");
        }

        [Fact]
        public void CaoThapPlayGuessAndTakeSettles()
        {
            LGameCaoThap ct = OpenMini<LGameCaoThap>("ButtonGame777");
            // A guess before play does nothing; status stays GAMEOVER.
            Do("click LGameCaoThap.ButtonUpClickListener");
            Assert.Equal(LGameCaoThap.StatusGame.GAMEOVER, Field<LGameCaoThap.StatusGame>(ct, "status"));
            double before = ServerCoin();
            Do("click LGameCaoThap.ButtonPlayClickListener");
            RunUntil(() => Field<LGameCaoThap.StatusGame>(ct, "status") == LGameCaoThap.StatusGame.PLAYING, what: "the first card");
            Assert.Equal(before - 1000, ClientCoin);

            var first = Field<MGameCaoThapItem>(ct, "mData");
            // Guesses up when value_a is at most 24 and down otherwise; the checks below accept
            // either outcome.
            Do("click LGameCaoThap." + (first.value_a <= 24 ? "ButtonUpClickListener" : "ButtonDownClickListener"));
            RunUntil(() => Field<MGameCaoThapItem>(ct, "mData") != first, what: "the guess");
            // If the game is still PLAYING after the guess, the new card must show in the history
            // line, and taking ends the game with resultIndex 2.
            if (Field<LGameCaoThap.StatusGame>(ct, "status") == LGameCaoThap.StatusGame.PLAYING)
            {
                string card = Common.GetStringCardIdCaoThap(new List<int> { Field<MGameCaoThapItem>(ct, "mData").value_a });
                RunUntil(() => ct.txtHistory.text == card, what: "the card in the history line");
                Do("click LGameCaoThap.ButtonAnNonClickListener");
                RunUntil(() => Field<LGameCaoThap.StatusGame>(ct, "status") == LGameCaoThap.StatusGame.GAMEOVER, what: "the take");
                Assert.Equal(2, Field<MGameCaoThapItem>(ct, "mData").resultIndex);
            }
            // Whatever path was taken, the balances agree and the bet text is back to 0.
            Assert.Equal(ServerCoin(), ClientCoin);
            Assert.Equal("0", ct.txtBet.text);
        }

        [Fact]
        public void DaoMoEnterDigAllCellsAndCloseOnlyOutOfTheHole()
        {
            LGameDaoMo dm = OpenMini<LGameDaoMo>("ButtonGameBong");
            double before = ServerCoin();
            // Entering costs 1,000, and closing is refused while in the hole.
            Do("click LGameDaoMo.ButtonDaoMoClickListener");
            RunUntil(() => dm.gameState == LGameDaoMo.GameState.IN_HOLE, what: "entering the hole");
            Assert.Equal(before - 1000, ServerCoin());
            Do("click LGameDaoMo.ButtonCloseClickListener");
            Assert.Contains("Vui lòng ra hang trước khi đóng!", Screen());

            // Leaving fails on a lost connection: the play button comes back, to leave later.
            WithTheApiOutOfReach(() =>
            {
                Do("click LGameDaoMo.ButtonDaoMoClickListener");
                // The play button stays disabled while the exit request runs, and the game is
                // still IN_HOLE once it fails.
                Assert.False(dm.btPlay.interactable);
                RunUntil(() => dm.btPlay.interactable, what: "the failed exit");
            });
            Assert.Equal(LGameDaoMo.GameState.IN_HOLE, dm.gameState);

            // Digs cells 0, 5, 10, 15 and 20 one at a time. After the fifth dig the player is out
            // of the hole and every cell shows open.
            for (int i = 0; i < 5; i++)
            {
                Do("click LGameDaoMo.btItems." + (i * 5) + ".ButtonClickListener");
                RunUntil(() => !dm.isDigging, what: "a dig");
                Assert.True(dm.btItems[i * 5].isOpen);
            }
            Assert.Equal(LGameDaoMo.GameState.OUT_HOLE, dm.gameState);
            Assert.All(dm.btItems, b => Assert.True(b.isOpen));
            Assert.Equal(ServerCoin(), ClientCoin);

            // Gone down again on another device: the server refuses this play, and the play button comes back.
            Api("DaoMoGame", WebServiceController.Instance.token, ("bet", "1"), ("roomBet", "1000"));
            Do("click LGameDaoMo.ButtonDaoMoClickListener");
            RunUntil(() => dm.txtStatus.text == "Bạn đang ở dưới hầm!", what: "the refused play");
            Assert.True(dm.btPlay.interactable);
            // The close succeeds because the client's state is OUT_HOLE.
            Do("click LGameDaoMo.ButtonCloseClickListener");
            RunUntil(() => Layer<LGameDaoMo>() == null, what: "the close");
        }

        [Fact]
        public void LuckySpinAndDaQuyPlayOnceAndShowInHistory()
        {
            LGameLuckySpin ls = OpenMini<LGameLuckySpin>("ButtonGameVQMM");
            double before = ServerCoin();
            // Lucky Spin costs 1,000 and its result index lies in 0..9. moneyAdd arrives as a
            // string and is parsed for the balance check.
            Do("click LGameLuckySpin.ButtonPlayClickListener");
            RunUntil(() => ls.gStatus.activeSelf && ls.btPlay.interactable, what: "the spin");
            var spin = Field<MLuckySpinData>(ls, "mData");
            Assert.InRange(spin.GetResultIdx(), 0, 9);
            Assert.Equal(before - 1000 + double.Parse(spin.moneyAdd), ServerCoin());
            Assert.Equal(ServerCoin(), ClientCoin);
            Do("click LGameLuckySpin.ButtonHistoryClickListener");
            RunUntil(() => Screen().Contains("txtMoneyBet: 1.000"), what: "the spin's history row");
            Do("click LHistoryLuckySpin.Close");
            Do("click LGameLuckySpin.ButtonCloseClickListener");

            Do("click MenuMiniGame.ButtonGameDaQuy");
            RunUntil(() => Layer<LGameDaQuy>() != null, what: "Da Quy");
            LGameDaQuy dq = Layer<LGameDaQuy>();
            before = ServerCoin();
            Do("click LGameDaQuy.ButtonPlayClickListener");
            RunUntil(() => dq.gStatus.activeSelf && dq.btPlay.interactable, what: "the gems");
            var gems = Field<MGameDaQuyItem>(dq, "mData");
            // Da Quy costs 8,000, deals nine gems and shows one line object per returned line.
            Assert.Equal(9, gems.diamond_mobile.Split('-').Length);
            Assert.Equal(gems.GetLines().Count, dq.gLines.Count(g => g.activeSelf));
            Assert.Equal(before - 8000 + gems.moneyAdd, ServerCoin());

            // The history opened next lists only its own game's rows.
            Do("click LGameDaQuy.ButtonHistoryClickListener");
            RunUntil(() => Screen().Contains("txtMoneyBet: 8.000"), what: "the history row");
            Assert.Single(Layer<LHistoryLuckySpin>().historyMinis.list);

            // With it still open, Lucky Spin's history from the floating menu lists only its own row,
            Do("click MenuMiniGame.ButtonGameVQMM");
            RunUntil(() => Layer<LGameLuckySpin>() != null, what: "Lucky Spin again");
            Do("click LGameLuckySpin.ButtonHistoryClickListener");
            RunUntil(() => !UILayerController.Instance.IsLoading && Screen().Contains("txtMoneyBet: 1.000"), what: "Lucky Spin's history row");
            Assert.Single(Layer<LHistoryLuckySpin>().historyMinis.list);
            // and on a lost connection the loading view goes away at once, not on its 60 s time-out.
            WithTheApiOutOfReach(() =>
            {
                // Loading must clear within 10 s of the click.
                float sent = Time.time;
                Do("click LGameLuckySpin.ButtonHistoryClickListener");
                RunUntil(() => !UILayerController.Instance.IsLoading, what: "the failed history");
                Assert.InRange(Time.time - sent, 0, 10);
            });
        }

        [Fact]
        public void TaiXiuStateFollowsThePaymentPhasesAndKeepsTwentyResults()
        {
            var es = new ESTaiXiu();
            // Builds one poll answer. The time left goes into countdown, scountdown_delay or
            // scountdown for payment "0", "1" or "2", and the other two read "0".
            ESTaiXiuWebData Data(string payment, string left, params int[] dice) => new ESTaiXiuWebData
            {
                login = true, diceId = 7, payment = payment, result = dice,
                countdown = payment == "0" ? left : "0", scountdown_delay = payment == "1" ? left : "0", scountdown = payment == "2" ? left : "0",
            };

            // Payment 0 opens betting and flags the change only on the first answer. Payment 1
            // gives refun.
            es.UpdateGameInfo(Data("0", "30"));
            Assert.Equal(("betting", true), (es.gameState, es.isJustChangeState));
            Assert.InRange(es.GetCountDown(), 29, 30);
            es.UpdateGameInfo(Data("0", "28"));
            Assert.False(es.isJustChangeState);
            es.UpdateGameInfo(Data("1", "5"));
            Assert.Equal(("refun", true), (es.gameState, es.isJustChangeState));
            // Payment 2 with dice 6, 5, 1 gives gameOver with point 12, gate 1 and a game-over
            // time of 23 s. A payment 0 answer right after it yields waiting, not betting.
            es.UpdateGameInfo(Data("2", "25", 6, 5, 1));
            Assert.Equal(("gameOver", 12, 1, 23f), (es.gameState, es.point, es.GateWin(), es.maxTimeForGameOver));
            es.UpdateGameInfo(Data("0", "50"));
            Assert.Equal(("waiting", true), (es.gameState, es.isJustChangeState));

            // Twenty records with sessid 1..20 are loaded. AddHistory puts the current round,
            // diceId 7 with point 12, at the head as gate 1 and keeps 20 entries, so index 19 now
            // holds sessid 19.
            es.UpdateHistory(new ESTaiXiuWebHistory { records = Enumerable.Range(1, 20).Select(i => new ESTaiXiuWebHistoryItem { dice_total = 10, sessid = i }).ToList() });
            es.AddHistory();
            Assert.Equal(20, es.histories.Count);
            Assert.Equal(("7", 1), (es.histories[0].id, es.histories[0].gate));
            Assert.Equal("19", es.histories[19].id);

            // Maintenance forces waiting with a 30 s countdown.
            es.UpdateGameInfo(new ESTaiXiuWebData { IsMaintainance = true, login = true });
            Assert.Equal(("waiting", 30f), (es.gameState, es.GetCountDown()));
        }

        [Fact]
        public void MiniGameAnswersParseAsTheLayersReadThem()
        {
            // Mini Poker deals table ids (3 first, 2 last); the cards show Cao Thap ids (2 first).
            Assert.Equal(new List<int> { 4, 5, 52 }, new MMiniPokerData { item = "51,0,47" }.GetListItem());
            Assert.Equal("2♥ 3♠ A♥", Common.GetStringCardIdCaoThap(new MMiniPokerData { item = "51,0,47" }.GetListItem()));

            var gems = new MGameDaQuyItem { diamond_mobile = "0-1-2-3-4-5-0-1-2", line = "1-8" };
            // Nine gems are read column by column, from positions 0, 3, 6, 1, 4, 7, 2, 5, 8,
            // giving 0, 3, 0, 1, 4, 1, 2, 5, 2.
            Assert.Equal(new List<int> { 0, 3, 0, 1, 4, 1, 2, 5, 2 }, gems.GetItems());
            Assert.Equal(new List<int> { 1, 8 }, gems.GetLines());
            // An empty line string yields no lines.
            Assert.Empty(new MGameDaQuyItem { line = "" }.GetLines());

            // resultIndex 0 maps to -1, while 1, 12, 11 and 7 map to 0, 1, 0 and 1.
            Assert.Equal(-1, new MLuckySpinData { resultIndex = 0 }.GetResultIdx());
            Assert.Equal(new[] { 0, 1, 0, 1 }, new[] { 1, 12, 11, 7 }.Select(i => new MLuckySpinData { resultIndex = i }.GetResultIdx()));
        }
    }
}
