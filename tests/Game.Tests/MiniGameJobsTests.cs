using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.WebSockets;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The mini games (issue 9): Tai Xiu and its chat, Mini Poker, Cao Thap, Dao Mo, Lucky
    /// Spin, Da Quy, their histories and ranks, played from the floating menu.</summary>
    public class MiniGameJobsTests : GameWorld
    {
        static T Get<T>(object target, string field)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null) return (T)f.GetValue(target);
            }
            throw new ArgumentException(field);
        }

        static T Shown<T>() where T : UILayer
        {
            return UILayerController.Instance.ShowingLayers.OfType<T>().LastOrDefault();
        }

        static double ClientCoin => Database.Instance.UserInfo().coin;

        /// <summary>The signed-in player's balance on the server (GetUserMobile with the session token).</summary>
        static double ServerCoin()
        {
            using var http = new HttpClient();
            var request = new HttpRequestMessage(HttpMethod.Post, WebServiceController.urlApi + "GetUserMobile")
            {
                Content = new FormUrlEncodedContent(new Dictionary<string, string> { { "platform", "android" } }),
            };
            request.Headers.TryAddWithoutValidation("Authorization", WebServiceController.Instance.token);
            string body = http.Send(request).Content.ReadAsStringAsync().Result;
            return JsonDocument.Parse(body).RootElement.GetProperty("data").GetProperty("coin").GetDouble();
        }

        static LGameTaiXiu OpenTaiXiu(string user)
        {
            Boot();
            SignIn(user);
            // The bubble's first countdown poll tells it the player is signed in.
            RunUntil(() => Get<ESTaiXiu>(MenuMiniGame.Instance, "esTaiXiu").isLogin, what: "the first Tai Xiu poll");
            Do("click MenuMiniGame.ButtonGameTaiXiu");
            RunUntil(() => Shown<LGameTaiXiu>() != null, what: "the Tai Xiu layer");
            return Shown<LGameTaiXiu>();
        }

        static T OpenMini<T>(string button) where T : UILayer
        {
            Boot();
            SignIn("demo2");
            Do("click MenuMiniGame." + button);
            RunUntil(() => Shown<T>() != null, what: typeof(T).Name);
            return Shown<T>();
        }

        [Fact]
        public void TaiXiuBetOnTaiIsSettledWhenTheRoundEnds()
        {
            LGameTaiXiu tx = OpenTaiXiu("demo2");
            ESTaiXiu es = Get<ESTaiXiu>(tx, "esTaiXiu");
            Assert.Equal(20, es.histories.Count);
            RunUntil(() => es.gameState == "betting" && es.GetCountDown() > 2.5f, 30, "a betting phase");
            string round = es.vanId;
            Assert.Contains("txtId: #" + round, Player.Program.Show());
            double before = ServerCoin();
            var earlier = Get<ESTaiXiuWebResult>(tx, "esResult");

            Do("click LGameTaiXiu.ButtonGateClickListener 1");
            Do("click LGameTaiXiu.xoKeyboard.ButtonMoneyClickListener 10000");
            Assert.Equal("10.000", tx.txtTaiInput.text);
            Do("click LGameTaiXiu.xoKeyboard.ButtonDongYClickListener");
            RunUntil(() => tx.txtTaiMoneyMe.text == "10.000", what: "the bet shown");
            Assert.Equal(before - 10000, ServerCoin());
            Assert.Equal(before - 10000, ClientCoin);

            RunUntil(() => es.gameState == "gameOver" && Get<ESTaiXiuWebResult>(tx, "esResult") != earlier, 20, "the result");
            var result = Get<ESTaiXiuWebResult>(tx, "esResult");
            Assert.Equal(round, es.histories[0].id);
            Assert.Equal(20, es.histories.Count);
            Assert.InRange(result.refundBido, 0, 10000);
            Assert.Equal(es.point > 10 ? 2 * (10000 - result.refundBido) : 0, result.winAmount);
            Assert.Equal(before - 10000 + result.refundBido + result.winAmount, ServerCoin());
        }

        [Fact]
        public void TaiXiuBetRefusedOutOfPhaseOrShortOfCoins()
        {
            LGameTaiXiu tx = OpenTaiXiu("demo");
            ESTaiXiu es = Get<ESTaiXiu>(tx, "esTaiXiu");
            RunUntil(() => es.gameState == "refun" || es.gameState == "gameOver", 30, "the end of betting");
            double before = ServerCoin();
            Do("click LGameTaiXiu.xoKeyboard.ButtonMoneyClickListener 1000");
            Do("click LGameTaiXiu.xoKeyboard.ButtonDongYClickListener");
            Assert.Equal("Đã hết thời gian đặt cửa", tx.txtNotify.text);

            RunUntil(() => es.gameState == "betting" && es.GetCountDown() > 1f, 30, "a betting phase");
            for (int i = 0; i < 9; i++) Do("click LGameTaiXiu.xoKeyboard.ButtonNumberClickListener 9");
            Do("click LGameTaiXiu.xoKeyboard.ButtonDongYClickListener");
            Assert.Equal("Không đủ tiền", tx.txtNotify.text);
            Assert.False(UILayerController.Instance.IsLoading);
            Assert.Equal(before, ServerCoin());
        }

        [Fact]
        public void TaiXiuChatRelaysToEveryOpenChatAndIgnoresEmptyText()
        {
            LGameTaiXiu tx = OpenTaiXiu("demo");
            Do("click LGameTaiXiu.ButtonChatClickListener");
            RunUntil(() => Get<bool>(tx.uiChat, "isLoadHistory"), what: "the chat history");

            using var other = new ClientWebSocket();
            other.ConnectAsync(new Uri(Database.Instance.serverSetting.all_link.chattaixiu), CancellationToken.None).Wait();
            var buffer = new byte[8192];
            var received = other.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);

            Do("type LGameTaiXiu.uiChat.inputChat    ");
            Do("click LGameTaiXiu.uiChat.OnButtonSendClickListener");
            Do("type LGameTaiXiu.uiChat.inputChat chao ca nha");
            Do("click LGameTaiXiu.uiChat.OnButtonSendClickListener");
            Assert.Equal("", tx.uiChat.inputChat.text);

            RunUntil(() => Player.Program.Show().Contains("[demo]: </color>chao ca nha"), what: "the message back in the chat");
            Assert.True(received.Wait(5000));
            string frame = Encoding.UTF8.GetString(buffer, 0, received.Result.Count);
            Assert.Equal("42[\"updatechat\",\"demo\",\"" + Database.Instance.UserInfo().vipIndex + "chao ca nha\"", frame.Substring(0, frame.LastIndexOf(',')));
        }

        [Fact]
        public void MiniPokerSpinShowsTheHandAndSettles()
        {
            LGameMiniPoker mp = OpenMini<LGameMiniPoker>("ButtonGamePocker");
            Do("click LGameMiniPoker.ButtonBetClickListener 1");
            double before = ServerCoin();
            Do("click LGameMiniPoker.ButtonPlayClickListener");
            RunUntil(() => Get<bool>(mp, "spinning"), what: "the deal");
            Do("click LGameMiniPoker.ButtonCloseClickListener");
            Assert.Contains("Vui lòng đợi lượt quay kết thúc!", Player.Program.Show());
            RunUntil(() => !Get<bool>(mp, "spinning"), what: "the reveal");

            var data = Get<MMiniPokerData>(mp, "mData");
            List<int> ids = data.GetListItem();
            Assert.Equal(5, ids.Distinct().Count());
            Assert.Equal(Common.GetStringCardIdCaoThap(ids), string.Join(" ", mp.cards.Select(c => c.card.txtId.text + c.card.txtType.text)));
            Assert.StartsWith(data.msg, mp.txtStatus.text);
            Assert.Equal(before - 1000 + data.moneyAdd, ServerCoin());
            Assert.Equal(ServerCoin(), ClientCoin);

            Do("click LGameMiniPoker.ButtonHistoryClickListener");
            RunUntil(() => Player.Program.Show().Contains("txtDes: " + data.msg), what: "the history row");
        }

        [Fact]
        public void CaoThapPlayGuessAndTakeSettles()
        {
            LGameCaoThap ct = OpenMini<LGameCaoThap>("ButtonGame777");
            Do("click LGameCaoThap.ButtonUpClickListener");
            Assert.Equal(LGameCaoThap.StatusGame.GAMEOVER, Get<LGameCaoThap.StatusGame>(ct, "status"));
            double before = ServerCoin();
            Do("click LGameCaoThap.ButtonPlayClickListener");
            RunUntil(() => Get<LGameCaoThap.StatusGame>(ct, "status") == LGameCaoThap.StatusGame.PLAYING, what: "the first card");
            Assert.Equal(before - 1000, ClientCoin);

            var first = Get<MGameCaoThapItem>(ct, "mData");
            Do("click LGameCaoThap." + (first.value_a <= 24 ? "ButtonUpClickListener" : "ButtonDownClickListener"));
            RunUntil(() => Get<MGameCaoThapItem>(ct, "mData") != first, what: "the guess");
            if (Get<LGameCaoThap.StatusGame>(ct, "status") == LGameCaoThap.StatusGame.PLAYING)
            {
                string card = Common.GetStringCardIdCaoThap(new List<int> { Get<MGameCaoThapItem>(ct, "mData").value_a });
                RunUntil(() => ct.txtHistory.text == card, what: "the card in the history line");
                Do("click LGameCaoThap.ButtonAnNonClickListener");
                RunUntil(() => Get<LGameCaoThap.StatusGame>(ct, "status") == LGameCaoThap.StatusGame.GAMEOVER, what: "the take");
                Assert.Equal(2, Get<MGameCaoThapItem>(ct, "mData").resultIndex);
            }
            Assert.Equal(ServerCoin(), ClientCoin);
            Assert.Equal("0", ct.txtBet.text);
        }

        [Fact]
        public void DaoMoEnterDigAllCellsAndCloseOnlyOutOfTheHole()
        {
            LGameDaoMo dm = OpenMini<LGameDaoMo>("ButtonGameBong");
            double before = ServerCoin();
            Do("click LGameDaoMo.ButtonDaoMoClickListener");
            RunUntil(() => dm.gameState == LGameDaoMo.GameState.IN_HOLE, what: "entering the hole");
            Assert.Equal(before - 1000, ServerCoin());
            Do("click LGameDaoMo.ButtonCloseClickListener");
            Assert.Contains("Vui lòng ra hang trước khi đóng!", Player.Program.Show());

            for (int i = 0; i < 5; i++)
            {
                Do("click LGameDaoMo.btItems." + (i * 5) + ".ButtonClickListener");
                RunUntil(() => !dm.isDigging, what: "a dig");
                Assert.True(dm.btItems[i * 5].isOpen);
            }
            Assert.Equal(LGameDaoMo.GameState.OUT_HOLE, dm.gameState);
            Assert.All(dm.btItems, b => Assert.True(b.isOpen));
            Assert.Equal(ServerCoin(), ClientCoin);
            Do("click LGameDaoMo.ButtonCloseClickListener");
            RunUntil(() => Shown<LGameDaoMo>() == null, what: "the close");
        }

        [Fact]
        public void LuckySpinAndDaQuyPlayOnceAndShowInHistory()
        {
            LGameLuckySpin ls = OpenMini<LGameLuckySpin>("ButtonGameVQMM");
            double before = ServerCoin();
            Do("click LGameLuckySpin.ButtonPlayClickListener");
            RunUntil(() => ls.gStatus.activeSelf && ls.btPlay.interactable, what: "the spin");
            var spin = Get<MLuckySpinData>(ls, "mData");
            Assert.InRange(spin.GetResultIdx(), 0, 9);
            Assert.Equal(before - 1000 + double.Parse(spin.moneyAdd), ServerCoin());
            Assert.Equal(ServerCoin(), ClientCoin);
            Do("click LGameLuckySpin.ButtonCloseClickListener");

            Do("click MenuMiniGame.ButtonGameDaQuy");
            RunUntil(() => Shown<LGameDaQuy>() != null, what: "Da Quy");
            LGameDaQuy dq = Shown<LGameDaQuy>();
            before = ServerCoin();
            Do("click LGameDaQuy.ButtonPlayClickListener");
            RunUntil(() => dq.gStatus.activeSelf && dq.btPlay.interactable, what: "the gems");
            var gems = Get<MGameDaQuyItem>(dq, "mData");
            Assert.Equal(9, gems.diamond_mobile.Split('-').Length);
            Assert.Equal(gems.GetLines().Count, dq.gLines.Count(g => g.activeSelf));
            Assert.Equal(before - 8000 + gems.moneyAdd, ServerCoin());

            Do("click LGameDaQuy.ButtonHistoryClickListener");
            RunUntil(() => Player.Program.Show().Contains("txtMoneyBet: 8.000"), what: "the history row");
        }

        [Fact]
        public void TaiXiuStateFollowsThePaymentPhasesAndKeepsTwentyResults()
        {
            var es = new ESTaiXiu();
            ESTaiXiuWebData Data(string payment, string left, params int[] dice) => new ESTaiXiuWebData
            {
                login = true, diceId = 7, payment = payment, result = dice,
                countdown = payment == "0" ? left : "0", scountdown_delay = payment == "1" ? left : "0", scountdown = payment == "2" ? left : "0",
            };

            es.UpdateGameInfo(Data("0", "30"));
            Assert.Equal(("betting", true), (es.gameState, es.isJustChangeState));
            Assert.InRange(es.GetCountDown(), 29, 30);
            es.UpdateGameInfo(Data("0", "28"));
            Assert.False(es.isJustChangeState);
            es.UpdateGameInfo(Data("1", "5"));
            Assert.Equal(("refun", true), (es.gameState, es.isJustChangeState));
            es.UpdateGameInfo(Data("2", "25", 6, 5, 1));
            Assert.Equal(("gameOver", 12, 1, 23f), (es.gameState, es.point, es.GateWin(), es.maxTimeForGameOver));
            es.UpdateGameInfo(Data("0", "50"));
            Assert.Equal(("waiting", true), (es.gameState, es.isJustChangeState));

            es.UpdateHistory(new ESTaiXiuWebHistory { records = Enumerable.Range(1, 20).Select(i => new ESTaiXiuWebHistoryItem { dice_total = 10, sessid = i }).ToList() });
            es.AddHistory();
            Assert.Equal(20, es.histories.Count);
            Assert.Equal(("7", 1), (es.histories[0].id, es.histories[0].gate));
            Assert.Equal("19", es.histories[19].id);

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
            Assert.Equal(new List<int> { 0, 3, 0, 1, 4, 1, 2, 5, 2 }, gems.GetItems());
            Assert.Equal(new List<int> { 1, 8 }, gems.GetLines());
            Assert.Empty(new MGameDaQuyItem { line = "" }.GetLines());

            Assert.Equal(-1, new MLuckySpinData { resultIndex = 0 }.GetResultIdx());
            Assert.Equal(new[] { 0, 1, 0, 1 }, new[] { 1, 12, 11, 7 }.Select(i => new MLuckySpinData { resultIndex = i }.GetResultIdx()));
        }
    }
}
