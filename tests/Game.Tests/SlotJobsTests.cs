using System.Linq;
using System.Net.Http;
using System.Text.Json;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Issue 11: the slots, type 1 (20 lines) and type 2 (25 lines), from their home tiles.</summary>
    public class SlotJobsTests : GameWorld
    {
        /// <summary>Signs in and opens the slot of that game id from its tile; waits for userDidEnter.</summary>
        static T OpenSlot<T>(int gameId) where T : UILayer
        {
            Boot();
            SignIn("demo");
            var field = typeof(LMainGame).GetField("uiGameItems", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            System.Collections.Generic.List<UILMainGameItem> items = null;
            RunUntil(() => field.GetValue(UILayerController.Instance.GetLayer<LMainGame>()) != null, what: "the tiles");
            Do("click LMainGame.gObjTabs.3.UILMainGameTab.ButtonTabClickListener");
            RunUntil(() => (items = (System.Collections.Generic.List<UILMainGameItem>)field.GetValue(UILayerController.Instance.GetLayer<LMainGame>())) != null
                && items.Exists(i => i.mGameInfo.Id == gameId), what: "the slot tiles");
            int index = items.FindIndex(i => i.mGameInfo.Id == gameId);
            Do("click LMainGame.uiGameItems." + index + ".ButtonChooseClickListener");
            RunUntil(() => UILayerController.Instance.GetLayer<T>() != null && !UILayerController.Instance.IsLoading, what: "the slot layer");
            T layer = UILayerController.Instance.GetLayer<T>();
            // userDidEnter shows the room's bets (FirstShowData) and enables the spin button.
            RunUntil(() => Player.Program.Show().Contains("txtLinePicked") && ((XOButton)Field(layer, "btSpin")).XOInteractable, what: "userDidEnter");
            return layer;
        }

        static object Field(object target, string name)
        {
            return target.GetType().GetField(name, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(target);
        }

        static double ServerCoin()
        {
            var settings = StartServer();
            using var http = new HttpClient();
            http.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", WebServiceController.Instance.token);
            string body = http.GetStringAsync("http://127.0.0.1:" + settings.http_port + "/api/GetUserMobile").Result;
            return JsonDocument.Parse(body).RootElement.GetProperty("data").GetProperty("coin").GetDouble();
        }

        [Fact]
        public void Type1OpensFromItsTileSpinsAndSettlesOnTheServer()
        {
            var slot = OpenSlot<LGameSlot20LineType1>(20);
            Assert.Equal(new[] { 100, 1000, 10000 }, slot.slotData.bets);
            double before = ServerCoin();

            Do("click LGameSlot20LineType1.ButtonSpinClickListener");
            Assert.Equal(before - 2000, slot.slotData.myMoney);
            RunUntil(() => slot.slotData.gameState == "waiting" && ((XOButton)Field(slot, "btSpin")).XOInteractable
                || UILayerController.Instance.GetLayer<LSlotPopupType1>() != null, what: "the reels to stop");

            var result = (ESSlotType1Result)Field(slot, "lastResult");
            Assert.Equal(15, result.slots.Count);
            // The reels stop on the server's symbols (1-based ids, 0-based icons), cell = row * 5 + reel.
            Assert.Equal(result.slots[7] - 1, slot.slotMachine.GetItemByIndex(7).iconIndex);
            Assert.Equal(before - 2000 + result.winCoins + result.jackpot, result.coins);
            // Free spins the spin drew are played and paid by the server right after it.
            Assert.True(result.freeSpins > 0 ? ServerCoin() >= result.coins : ServerCoin() == result.coins);
        }

        [Fact]
        public void SpinIsRefusedWithoutLinesOrMoney()
        {
            var slot = OpenSlot<LGameSlot20LineType1>(20);
            double before = ServerCoin();

            Do("click LGameSlot20LineType1.ButtonLineClickListener");
            RunUntil(() => UILayerController.Instance.GetLayer<LSlotSelectLineType1>() != null, what: "the line layer");
            Do("click LSlotSelectLineType1.ButtonHuyBoClickListener");
            Do("click LGameSlot20LineType1.ButtonSpinClickListener");
            Assert.Contains("XIN VUI LÒNG CHỌN DÒNG CƯỢC", Player.Program.Show());

            Do("click LSlotSelectLineType1.ButtonTatCaClickListener");
            slot.slotData.myMoney = 1999;
            Do("click LGameSlot20LineType1.ButtonSpinClickListener");
            Assert.Contains("== LPopup", Player.Program.Show());
            EngineLoop.Run(1);
            Assert.Equal(before, ServerCoin());
        }

        [Fact]
        public void LinesAreChosenOddEvenAllNoneOrOneByOne()
        {
            var slot = OpenSlot<LGameSlot20LineType1>(20);
            Do("click LGameSlot20LineType1.ButtonLineClickListener");
            RunUntil(() => UILayerController.Instance.GetLayer<LSlotSelectLineType1>() != null, what: "the line layer");
            var select = UILayerController.Instance.GetLayer<LSlotSelectLineType1>();

            Do("click LSlotSelectLineType1.ButtonLeClickListener");
            Assert.Equal(Enumerable.Range(0, 10).Select(i => 2 * i + 1), slot.slotData.lines);
            Assert.False(select.btTabs[0].XOInteractable);
            Do("click LSlotSelectLineType1.ButtonChanClickListener");
            Assert.Equal(Enumerable.Range(1, 10).Select(i => 2 * i), slot.slotData.lines);
            Do("click LSlotSelectLineType1.ButtonSelectedItem LSlotSelectLineType1.itemLines.0");
            Assert.Equal(11, slot.slotData.lines.Count);
            Assert.True(select.btTabs.All(t => t.XOInteractable));
            Do("click LSlotSelectLineType1.ButtonTatCaClickListener");
            Assert.Equal(20, slot.slotData.GetNumberLineSelected());
            Assert.Equal(2000, slot.slotData.GetTotalBet());
            Do("click LSlotSelectLineType1.ButtonHuyBoClickListener");
            Assert.Equal(0, slot.slotData.GetTotalBet());
            Assert.Contains("txtLinePicked: 0", Player.Program.Show());
        }

        [Fact]
        public void BetLevelSuperSpeedAndSound()
        {
            var slot = OpenSlot<LGameSlot20LineType1>(20);
            Do("click LGameSlot20LineType1.ButtonBetNextClickListener");
            Do("click LGameSlot20LineType1.ButtonBetNextClickListener");
            Assert.Equal(10000, slot.slotData.GetCurrentBet());
            Assert.False(slot.btBetNext.XOInteractable);
            Assert.Equal(200000, slot.slotData.GetTotalBet());
            Do("click LGameSlot20LineType1.ButtonBetBackClickListener");
            Assert.Equal(1000, slot.slotData.GetCurrentBet());

            bool speed = slot.slotConfig.isSieuToc;
            Do("click LGameSlot20LineType1.ButtonSieuTocClickListener");
            Assert.Equal(!speed, Database.Instance.dLocal.GetSlotConfig(20).isSieuToc);

            bool off = Database.Instance.dLocal.dLocalModel.isOffSound;
            Do("click LGameSlot20LineType1.ButtonSoundClickListener");
            Assert.Equal(!off, Database.Instance.dLocal.dLocalModel.isOffSound);
            Assert.Equal(off, slot.audioBackground.enabled);
        }

        [Fact]
        public void Type2DemoPlaysTheShippedConfigWithNoServer()
        {
            var slot = OpenSlot<LGameSlot25LineType2>(23);
            double before = ServerCoin();

            Do("click LGameSlot25LineType2.ButtonPlayDemoClickListener");
            Assert.Contains("txtDemoPlay: CHƠI THẬT", Player.Program.Show());
            Assert.Equal(1000000, slot.slotData.myMoney);
            Do("click LGameSlot25LineType2.ButtonSpinClickListener");
            Assert.Equal(1000000 - 2500, slot.slotData.myMoney);
            RunUntil(() => Field(slot, "lastResult") != null, what: "the demo spin");
            Assert.Equal(before, ServerCoin());
        }

        static bool Shown<T>() where T : UILayer
        {
            return UILayerController.Instance.GetLayer<T>() != null;
        }

        [Fact]
        public void EachSlotBundlePlaysInItsOwnZoneAndType2HasTwentyFiveLines()
        {
            var slot = OpenSlot<LGameSlot25LineType2>(24);
            Assert.Equal("slotthuyhu_1", Field(slot, "zoneName"));
            Assert.Equal("slotthuyhu", slot._BundleName);
            Do("click LGameSlot25LineType2.ButtonLineClickListener");
            RunUntil(() => Shown<LSlotSelectLineType1>(), what: "the line layer");
            Assert.Equal(25, UILayerController.Instance.GetLayer<LSlotSelectLineType1>().itemLines.Count);
            Do("click LSlotSelectLineType1.ButtonChanClickListener");
            Assert.Equal(Enumerable.Range(1, 12).Select(i => 2 * i), slot.slotData.lines);
        }

        [Fact]
        public void Type1GoldDiggingBonusPaysAllDigsAtOnce()
        {
            var slot = OpenSlot<LGameSlot20LineType1>(21);
            double before = ServerCoin();
            // The test spin (sudo 1) reaches the server, which answers it as a spin with the bonus drawn.
            Do("click LGameSlot20LineType1.ButtonSpinTestClickListener 1");
            RunUntil(() => Shown<LSlotPopupType1>() && Player.Program.Show().Contains("lượt đào vàng"), what: "the bonus popup");
            Do("click LSlotPopupType1.ButtonActionClickListener 3");
            // The finish popup shows the sum of the digs; the server paid it on top of the spin.
            RunUntil(() => Shown<LSlotPopupType1>() && Player.Program.Show().Contains("Bạn thắng sau 1 lượt đào vàng"), what: "the finish popup");
            var popup = UILayerController.Instance.GetLayer<LSlotPopupType1>();
            var result = (ESSlotType1Result)Field(slot, "lastResult");
            Assert.Equal(1, result.digging);
            Assert.Equal(0, slot.slotData.digging);
            Assert.True(popup.gFinish.activeSelf && popup.gBtSpin.activeSelf);
            double won = Common.ConvertStringMoneyToDouble(popup.txtFinishMoney.text);
            Assert.Equal(before - 2000 + result.winCoins + won, ServerCoin());
            // The next spin from the popup brings the game back to spinning.
            Do("click LSlotPopupType1.ButtonActionClickListener 1");
            RunUntil(() => slot.slotData.gameState == "waiting" && ((XOButton)Field(slot, "btSpin")).XOInteractable, what: "back to spinning");
        }

        [Fact]
        public void Type2BonusBagsAreOpenedAndTheWinShown()
        {
            var slot = OpenSlot<LGameSlot25LineType2>(23);
            Do("click LGameSlot25LineType2.ButtonSpinTestClickListener 1");
            RunUntil(() => slot._bonusGame.gameObject.activeSelf, what: "the bonus items");
            Do("click LGameSlot25LineType2._bonusGame.ButtonItemClick LGameSlot25LineType2._bonusGame.uiItems.0");
            RunUntil(() => Shown<LSlotPopupType2>(), what: "the bonus popup");
            var dig = (ESSlotType2DiggingBean)Field(slot, "diggingResult");
            Do("click LSlotPopupType2.ButtonActionClickListener 0");
            RunUntil(() => Shown<LSlotDaoVangType2>(), what: "the bags");
            Do("click LSlotDaoVangType2.ButtonItemClickListener LSlotDaoVangType2.uiItems.0");
            RunUntil(() => Shown<LSlotPopupType2>() && UILayerController.Instance.GetLayer<LSlotPopupType2>().gFinish.activeSelf, seconds: 30, what: "the win");
            Assert.Contains("txtFinishMoney: " + Common.ConvertStringMoney(dig.total * 100), Player.Program.Show());
        }

        [Fact]
        public void TestSpinGivesFreeSpinsPlayedByTheServer()
        {
            var slot = OpenSlot<LGameSlot20LineType1>(25);
            Do("click LGameSlot20LineType1.ButtonSpinTestClickListener 2");
            RunUntil(() => Shown<LSlotPopupType1>() && Player.Program.Show().Contains("Bạn nhận được 5 lượt quay miễn phí"), what: "the free spins popup");
            Do("click LSlotPopupType1.ButtonActionClickListener 1");
            // The client plays the free spins the server drew, then shows their total.
            RunUntil(() => Shown<LSlotPopupType1>() && UILayerController.Instance.GetLayer<LSlotPopupType1>().gFinish.activeSelf
                && Player.Program.Show().Contains("lượt quay miễn phí"), seconds: 40, what: "the free spins total");
            // The paid spin and its 5 free spins are in my history, newest first.
            Do("click LGameSlot20LineType1.ButtonHistoryClickListener");
            RunUntil(() => Shown<LSlotInfoType1>() && Player.Program.Show().Contains("Ván ID"), what: "my history");
            // (A free spin may win 5 more.)
            Assert.Matches("txtTime: ([6-9]|\\d\\d)\n  txtGate: 100", Player.Program.Show());
        }

        [Fact]
        public void InfoShowsHelpMyHistoryTopJackpotAndBigWins()
        {
            var slot = OpenSlot<LGameSlot20LineType1>(21);
            Do("click LGameSlot20LineType1.ButtonSpinTestClickListener 3");
            RunUntil(() => Field(slot, "lastResult") != null && ((ESSlotType1Result)Field(slot, "lastResult")).jackpot > 0, what: "the jackpot");
            Do("click LGameSlot20LineType1.ButtonInfoClickListener");
            RunUntil(() => Shown<LSlotInfoType1>(), what: "the help");
            Assert.True(UILayerController.Instance.GetLayer<LSlotInfoType1>().gHelpContent.activeSelf);
            Do("click LSlotInfoType1.Close");
            Do("click LGameSlot20LineType1.ButtonHistoryClickListener");
            RunUntil(() => Shown<LSlotInfoType1>() && Player.Program.Show().Contains("Ván ID"), what: "my history");
            Assert.Matches("txtTime: \\d+\\n  txtGate: \\d", Player.Program.Show());
            Do("click LSlotInfoType1.Close");
            Do("click LGameSlot20LineType1.ButtonRankClickListener");
            RunUntil(() => Shown<LSlotInfoType1>() && Player.Program.Show().Contains("Trúng hũ"), what: "the top jackpot");
            Assert.Contains("txtName: demo", Player.Program.Show());
            Assert.Contains((string[])Field(slot, "winList"), w => w.Contains("demo thắng"));
        }

        [Fact]
        public void ChatInTheSlotSendsTrimmedTextOnly()
        {
            OpenSlot<LGameSlot20LineType1>(20);
            Do("click LGameSlot20LineType1.ButtonChatClickListener");
            Do("type LGameSlot20LineType1.inputChat    ");
            Do("click LGameSlot20LineType1.ButtonSendClickListener");
            Do("type LGameSlot20LineType1.inputChat  xin chao ");
            Do("click LGameSlot20LineType1.ButtonSendClickListener");
            RunUntil(() => Player.Program.Show().Contains("demo: </color>xin chao"), what: "the chat line");
            Assert.DoesNotContain("demo: </color>\n", Player.Program.Show());
        }

        [Fact]
        public void RunInBackgroundStopsAtTheMoneyLimitOnTheHomeTile()
        {
            OpenSlot<LGameSlot20LineType1>(22);
            double stop = ServerCoin() - 4000;
            Do("click LGameSlot20LineType1.ButtonRunInBackgroundClickListener");
            Do("type LSlotRunBackground.inputMoney " + stop);
            Do("click LSlotRunBackground.BtOkClickListener");
            RunUntil(() => Player.Program.Show().Contains("Tự động dừng"), seconds: 30, what: "the stop on the home tile");
            Assert.True(ServerCoin() <= stop + 2000 * 20);
            Assert.True(RunSlotBackground.Instance.IsHaveRunBackground(22));
        }

        [Fact]
        public void BuyingCoinsInASlotIsUnpaid()
        {
            OpenSlot<LGameSlot20LineType1>(20);
            double before = ServerCoin();
            Do("click LGameSlot20LineType1.ButtonPurchaseClickListener");
            RunUntil(() => Shown<LInAppPurchase>() && Field(UILayerController.Instance.GetLayer<LInAppPurchase>(), "controller") != null, what: "the store");
            Do("click LInAppPurchase.OnPurchaseClicked purchase_package_1");
            EngineLoop.Run(1);
            Assert.DoesNotContain("== LPopup", Player.Program.Show());
            Assert.Equal(before, ServerCoin());
        }
    }
}
