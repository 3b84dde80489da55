/*
 * Drives the slot games end to end through the UI and checks each outcome against the server's
 * balance. Each test signs in a fresh account through OpenSlot, which opens the game from its home
 * tile and waits until the room's bets are shown and spin is enabled; OpenTile alone reopens a
 * slot on the same account. Clicks go through Do with a layer path, waits through RunUntil with a
 * description, and private layer state such as lastResult and resultCaches is read with Field.
 * Stakes are bet per line times lines chosen: 100 × 20 = 2,000 for type 1 and 100 × 25 = 2,500 for
 * type 2, and the money checks subtract these. The static me holds the signed-in name for the
 * history, jackpot and chat assertions.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Issue 11: the slots, type 1 (20 lines) and type 2 (25 lines), from their home tiles.</summary>
    public class SlotJobsTests : GameWorld
    {
        /// <summary>The test's own fresh account, signed in by OpenSlot.</summary>
        internal static string me;

        /// <summary>Signs a fresh account in and opens the slot of that game id from its tile; waits
        /// for userDidEnter.</summary>
        internal static T OpenSlot<T>(int gameId) where T : UILayer
        {
            // Stored statically so later assertions in the same test can match history rows,
            // jackpot rows and chat lines against this account's name; a test that later reopens a
            // slot with OpenTile keeps this account and name.
            me = BootNewAccount();
            return OpenTile<T>(gameId);
        }

        /// <summary>Opens the slot of that game id from its home tile; waits for userDidEnter.</summary>
        static T OpenTile<T>(int gameId) where T : UILayer
        {
            // Waits for the first tile list before switching tab; the slot tiles are looked for
            // only after the tab click, so the second wait checks for the wanted game id itself.
            RunUntil(() => Tiles().Count > 0, what: "the tiles");
            Do("click LMainGame.gObjTabs.3.UILMainGameTab.ButtonTabClickListener");
            RunUntil(() => Tiles().Exists(i => i.mGameInfo.Id == gameId), what: "the slot tiles");
            // The tile is clicked by its position in the list at this moment, found by game id, so
            // the path is right whatever order the tiles come in.
            Do("click LMainGame.uiGameItems." + Tiles().FindIndex(i => i.mGameInfo.Id == gameId) + ".ButtonChooseClickListener");
            // The layer can be found while the controller is still loading; waiting for both means
            // the layer read below is the loaded one.
            RunUntil(() => Layer<T>() != null && !UILayerController.Instance.IsLoading, what: "the slot layer");
            T layer = Layer<T>();
            // userDidEnter shows the room's bets (FirstShowData) and enables the spin button.
            RunUntil(() => Screen().Contains("txtLinePicked") && Field<XOButton>(layer, "btSpin").XOInteractable, what: "userDidEnter");
            return layer;
        }

        [Fact]
        public void Type1OpensFromItsTileSpinsAndSettlesOnTheServer()
        {
            var slot = OpenSlot<LGameSlot20LineType1>(20);
            // The room's three bet levels; the layer starts on the first, so with all 20 lines
            // chosen the stake is 100 × 20 = 2,000.
            Assert.Equal(new[] { 100, 1000, 10000 }, slot.slotData.bets);
            double before = ServerCoin();

            Do("click LGameSlot20LineType1.ButtonSpinClickListener");
            // myMoney is lowered locally as soon as spin is pressed, before any answer: 2,000
            // below the server balance read just before.
            Assert.Equal(before - 2000, slot.slotData.myMoney);
            // Either the machine is back to waiting with spin enabled, or a type 1 popup has
            // opened, as it does for a digging bonus; both mean the reels have stopped.
            RunUntil(() => slot.slotData.gameState == "waiting" && Field<XOButton>(slot, "btSpin").XOInteractable
                || Layer<LSlotPopupType1>() != null, what: "the reels to stop");

            var results = Settled(slot, before);
            // Five reels by three rows.
            Assert.Equal(15, results[0].slots.Count);
            // The reels stop on the server's symbols (1-based ids, 0-based icons), cell = row * 5 + reel.
            Assert.Equal(results[0].slots[7] - 1, slot.slotMachine.GetItemByIndex(7).iconIndex);
            // Free spins queue extra results only when the spin did not also win digs. Example:
            // freeSpins 5 with digging 0 must give more than one result; freeSpins 5 with digging
            // 1 leaves the reel result alone in the list.
            Assert.Equal(results[0].freeSpins > 0 && results[0].digging == 0, results.Count > 1);
        }

        /// <summary>The result on the reels and the free spins' results queued after it: the server
        /// plays free spins at once (up to one that wins digs, which wait for the player), so its
        /// balance is the 2,000 stake less all the wins it reported, the last result's coins.</summary>
        static List<ESSlotType1Result> Settled(LGameSlot20LineType1 slot, double before)
        {
            // Prepend puts the reel result first, so results[0] is the paid spin and the cached
            // free spin results follow in queue order; with no free spins the list holds
            // lastResult alone.
            var results = Field<List<ESSlotType1Result>>(slot, "resultCaches").Prepend(Field<ESSlotType1Result>(slot, "lastResult")).ToList();
            // Each win counts its jackpot too. Example: before 100,000, wins of 500 and 300 and no
            // jackpot: the server must show 100,000 - 2,000 + 800 = 98,800.
            Assert.Equal(before - 2000 + results.Sum(r => r.winCoins + r.jackpot), ServerCoin());
            // The last result's coins are the balance after everything the server played, so they
            // must equal the live balance as well.
            Assert.Equal(results.Last().coins, ServerCoin());
            return results;
        }

        [Fact]
        public void SpinIsRefusedWithoutLinesOrMoney()
        {
            var slot = OpenSlot<LGameSlot20LineType1>(20);
            double before = ServerCoin();

            // The line layer's cancel button clears every line (a 0 stake, as the line test
            // shows), so the spin below must be refused with the notice instead of being sent.
            Do("click LGameSlot20LineType1.ButtonLineClickListener");
            RunUntil(() => Layer<LSlotSelectLineType1>() != null, what: "the line layer");
            Do("click LSlotSelectLineType1.ButtonHuyBoClickListener");
            Do("click LGameSlot20LineType1.ButtonSpinClickListener");
            Assert.Contains("XIN VUI LÒNG CHỌN DÒNG CƯỢC", Screen());

            // The line layer is still open, so its all-lines button brings back 20 lines and the
            // 2,000 stake.
            Do("click LSlotSelectLineType1.ButtonTatCaClickListener");
            // One coin short of the 2,000 stake, set on the local copy only, so the refusal comes
            // from the client's own check.
            slot.slotData.myMoney = 1999;
            Do("click LGameSlot20LineType1.ButtonSpinClickListener");
            Assert.Contains("== LPopup", Screen());
            // A second of engine time for any request that was sent to reach the server; the
            // balance must not have moved.
            EngineLoop.Run(1);
            Assert.Equal(before, ServerCoin());
        }

        [Fact]
        public void LinesAreChosenOddEvenAllNoneOrOneByOne()
        {
            var slot = OpenSlot<LGameSlot20LineType1>(20);
            Do("click LGameSlot20LineType1.ButtonLineClickListener");
            RunUntil(() => Layer<LSlotSelectLineType1>() != null, what: "the line layer");
            var select = Layer<LSlotSelectLineType1>();

            Do("click LSlotSelectLineType1.ButtonLeClickListener");
            // Odd lines: i = 0..9 gives 1, 3, ..., 19, ten of the 20.
            Assert.Equal(Enumerable.Range(0, 10).Select(i => 2 * i + 1), slot.slotData.lines);
            // The odd tab just pressed is no longer interactable.
            Assert.False(select.btTabs[0].XOInteractable);
            Do("click LSlotSelectLineType1.ButtonChanClickListener");
            // The even set 2, 4, ..., 20 replaces the odd one rather than adding to it.
            Assert.Equal(Enumerable.Range(1, 10).Select(i => 2 * i), slot.slotData.lines);
            // Tapping item 0 adds one line to the ten even ones (11 lines), which matches no
            // preset, so every tab is interactable again.
            Do("click LSlotSelectLineType1.ButtonSelectedItem LSlotSelectLineType1.itemLines.0");
            Assert.Equal(11, slot.slotData.lines.Count);
            Assert.True(select.btTabs.All(t => t.XOInteractable));
            Do("click LSlotSelectLineType1.ButtonTatCaClickListener");
            Assert.Equal(20, slot.slotData.GetNumberLineSelected());
            // All 20 lines at the first bet level: 100 × 20 = 2,000.
            Assert.Equal(2000, slot.slotData.GetTotalBet());
            Do("click LSlotSelectLineType1.ButtonHuyBoClickListener");
            // Cancel clears every line: the stake drops to 0 and the slot's line count text reads
            // 0.
            Assert.Equal(0, slot.slotData.GetTotalBet());
            Assert.Contains("txtLinePicked: 0", Screen());
        }

        [Fact]
        public void BetLevelSuperSpeedAndSound()
        {
            var slot = OpenSlot<LGameSlot20LineType1>(20);
            // Two steps up from 100 reach the top level, 10,000, where next is disabled; the stake
            // is then 10,000 × 20 = 200,000, and one step back lands on 1,000.
            Do("click LGameSlot20LineType1.ButtonBetNextClickListener");
            Do("click LGameSlot20LineType1.ButtonBetNextClickListener");
            Assert.Equal(10000, slot.slotData.GetCurrentBet());
            Assert.False(slot.btBetNext.XOInteractable);
            Assert.Equal(200000, slot.slotData.GetTotalBet());
            Do("click LGameSlot20LineType1.ButtonBetBackClickListener");
            Assert.Equal(1000, slot.slotData.GetCurrentBet());

            bool speed = slot.slotConfig.isSieuToc;
            Do("click LGameSlot20LineType1.ButtonSieuTocClickListener");
            // The super-speed flag is saved per game id in the local database, so the saved config
            // for game 20 must be the opposite of the value read before the click.
            Assert.Equal(!speed, Database.Instance.dLocal.GetSlotConfig(20).isSieuToc);

            bool off = Database.Instance.dLocal.dLocalModel.isOffSound;
            Do("click LGameSlot20LineType1.ButtonSoundClickListener");
            Assert.Equal(!off, Database.Instance.dLocal.dLocalModel.isOffSound);
            // isOffSound is now !off, and the background audio plays only when sound is on, so its
            // enabled flag equals the old off value.
            Assert.Equal(off, slot.audioBackground.enabled);
        }

        [Fact]
        public void Type2DemoPlaysTheShippedConfigWithNoServer()
        {
            // Game id 23 opens a 25-line type 2 slot.
            var slot = OpenSlot<LGameSlot25LineType2>(23);
            // Issue 26: demo play entered while a real spin's reels run (a test spin: no bonus to
            // wait for back in real play), and a pause in demo play.
            Do("click LGameSlot25LineType2.ButtonSpinTestClickListener 2");
            RunUntil(() => slot._machine.isRunning, what: "the real spin");
            // 0.7 s of engine time so demo play is entered while the real spin's reels are still
            // turning.
            EngineLoop.Run(0.7f);
            // The server balance after the real spin's stake: the base for checking that demo
            // spins leave it alone.
            double before = ServerCoin();

            Do("click LGameSlot25LineType2.ButtonPlayDemoClickListener");
            Assert.Contains("txtDemoPlay: CHƠI THẬT", Screen());
            // Demo play starts from its own 1,000,000, not the account's balance.
            Assert.Equal(1000000, slot.slotData.myMoney);
            StaysInDemoThroughAPause(() => slot.slotData.myMoney);
            Do("click LGameSlot25LineType2.ButtonSpinClickListener");
            // A demo spin takes 100 × 25 = 2,500 from the demo money.
            Assert.Equal(1000000 - 2500, slot.slotData.myMoney);
            // The real spin's reels stopped with it: the machine is idle only once the demo's reels are.
            RunUntil(() => !slot._machine.isRunning, what: "the demo reels");
            // Every column's animator is back in its idle state, so neither spin leaves a reel
            // animating.
            Assert.All(slot._machine.columns, c => Assert.True(c.anim.GetCurrentAnimatorStateInfo(0).IsName(c.animStateIdle)));
            RunUntil(() => Field<object>(slot, "lastResult") != null, what: "the demo spin");
            // The demo spin reached a result, and the server balance is still the one read before
            // demo play.
            Assert.Equal(before, ServerCoin());

            // Issue 20: after a demo spin that wins nothing, back in real play the account's balance
            // shows, not the demo's. A winning spin shows its lines, then the spin button comes back.
            // Issue 28: the shipped data's digging spin opens its bonus, and play goes on after it.
            bool dug = false;
            ESSlotType2Result last;
            // Spins go on while the last result won anything or dug, and until a dig has been
            // played; the loop ends at the first spin after the dig that wins nothing and digs
            // nothing, the case the real-play balance check below needs.
            while ((last = Field<ESSlotType2Result>(slot, "lastResult")).winCoins > 0 || last.digging > 0 || !dug)
            {
                if (last.digging > 0)
                {
                    RunUntil(() => slot._bonusGame.gameObject.activeSelf, what: "the demo bonus items");
                    // Picking the first bonus item brings up the type 2 popup; action 1 goes on
                    // from it, and action 2 leaves once the finish panel shows.
                    Do("click LGameSlot25LineType2._bonusGame.ButtonItemClick LGameSlot25LineType2._bonusGame.uiItems.0");
                    RunUntil(() => Layer<LSlotPopupType2>() != null, what: "the demo bonus popup");
                    Do("click LSlotPopupType2.ButtonActionClickListener 1");
                    RunUntil(() => Layer<LSlotPopupType2>() != null && Layer<LSlotPopupType2>().gFinish.activeSelf, what: "the demo bonus win");
                    Do("click LSlotPopupType2.ButtonActionClickListener 2");
                    dug = true;
                }
                // The previous spin's pending wait for the machine must be cleared and spin
                // enabled before the next press.
                RunUntil(() => Field<object>(slot, "waitMachineFinish") == null && Field<XOButton>(slot, "btSpin").XOInteractable, what: "the demo spin to finish");
                Do("click LGameSlot25LineType2.ButtonSpinClickListener");
            }
            Do("click LGameSlot25LineType2.ButtonPlayDemoClickListener");
            // Leaving demo play returns to the room; bets set again and spin enabled mark that
            // userDidEnter arrived.
            RunUntil(() => slot.slotData.bets != null && Field<XOButton>(slot, "btSpin").XOInteractable, what: "userDidEnter in real play");
            EngineLoop.Run(2);
            // After 2 s the money text must be the server balance in the game's money format, not
            // a figure based on the demo's 1,000,000.
            Assert.Equal(Common.ConvertStringMoney(ServerCoin()), slot.xoTxtMoney.txtValue.text);

            Do("click LGameSlot25LineType2.Close");
            // Same account: type 2 is closed and type 1 opened from its tile, to check demo play
            // and its pause on the other layer.
            var slot1 = OpenTile<LGameSlot20LineType1>(20);
            before = ServerCoin();
            Do("click LGameSlot20LineType1.ButtonPlayDemoClickListener");
            StaysInDemoThroughAPause(() => slot1.slotData.myMoney);
            Do("click LGameSlot20LineType1.ButtonSpinClickListener");
            RunUntil(() => Field<object>(slot1, "lastResult") != null, what: "the type 1 demo spin");
            // The type 1 demo spin left the server balance as it was before demo play.
            Assert.Equal(before, ServerCoin());
        }

        /// <summary>A pause in demo play resumes the demo, with its money, not the real game.</summary>
        static void StaysInDemoThroughAPause(System.Func<double> myMoney)
        {
            // A pause and a resume, as when the app goes to the background and back.
            EngineLoop.Pause(true);
            EngineLoop.Pause(false);
            Assert.Contains("txtDemoPlay: CHƠI THẬT", Screen());
            // The caller checks before any demo spin, so the demo money must still be the full
            // 1,000,000.
            Assert.Equal(1000000, myMoney());
        }

        [Fact]
        public void EachSlotBundlePlaysInItsOwnZoneAndType2HasTwentyFiveLines()
        {
            var slot = OpenSlot<LGameSlot25LineType2>(24);
            // Game 24 plays in the zone named after its bundle with a _1 suffix.
            Assert.Equal("slotthuyhu_1", Field<string>(slot, "zoneName"));
            Assert.Equal("slotthuyhu", slot._BundleName);
            Do("click LGameSlot25LineType2.ButtonLineClickListener");
            RunUntil(() => Layer<LSlotSelectLineType1>() != null, what: "the line layer");
            // Type 2 uses the type 1 line layer, with 25 items.
            Assert.Equal(25, Layer<LSlotSelectLineType1>().itemLines.Count);
            Do("click LSlotSelectLineType1.ButtonChanClickListener");
            // Even lines of 25: i = 1..12 gives 2, 4, ..., 24, twelve lines.
            Assert.Equal(Enumerable.Range(1, 12).Select(i => 2 * i), slot.slotData.lines);
        }

        [Fact]
        public void Type1GoldDiggingBonusPaysAllDigsAtOnce()
        {
            // Game id 21, another type 1 slot.
            var slot = OpenSlot<LGameSlot20LineType1>(21);
            double before = ServerCoin();
            // The test spin (sudo 1) reaches the server, which answers it as a spin with the bonus drawn.
            Do("click LGameSlot20LineType1.ButtonSpinTestClickListener 1");
            RunUntil(() => Layer<LSlotPopupType1>() != null && Screen().Contains("lượt đào vàng"), what: "the bonus popup");
            // Action 3 takes all digs at once instead of digging by hand.
            Do("click LSlotPopupType1.ButtonActionClickListener 3");
            // The finish popup shows the sum of the digs; the server paid it on top of the spin.
            RunUntil(() => Layer<LSlotPopupType1>() != null && Screen().Contains("Bạn thắng sau 1 lượt đào vàng"), what: "the finish popup");
            var popup = Layer<LSlotPopupType1>();
            var result = Field<ESSlotType1Result>(slot, "lastResult");
            Assert.Equal(1, result.digging);
            // The spin that drew the bonus carries one dig, and the local dig count is back to 0
            // once it is paid.
            Assert.Equal(0, slot.slotData.digging);
            Assert.True(popup.gFinish.activeSelf && popup.gBtSpin.activeSelf);
            // The popup's money text parsed back to a number is the digs' sum. Example: before
            // 100,000, spin win 0 and digs worth 600 leave 98,600 on the server.
            double won = Common.ConvertStringMoneyToDouble(popup.txtFinishMoney.text);
            Assert.Equal(before - 2000 + result.winCoins + won, ServerCoin());
            // The local balance has caught up with the server's.
            Assert.Equal(ServerCoin(), slot.slotData.myMoney);
            // The next spin from the popup brings the game back to spinning.
            Do("click LSlotPopupType1.ButtonActionClickListener 1");
            RunUntil(() => slot.slotData.gameState == "waiting" && Field<XOButton>(slot, "btSpin").XOInteractable, what: "back to spinning");

            // Issue 26: a dig left to its timer shows each turn's own find: 2, a key, then 3 at x2.
            StartServer().stack_next_dig = new[] { 2, -1, 3 };
            Do("click LGameSlot20LineType1.ButtonSpinTestClickListener 1");
            RunUntil(() => Layer<LSlotPopupType1>() != null && Screen().Contains("lượt đào vàng"), what: "the second bonus popup");
            // Action 2 opens the digging layer instead of paying at once.
            Do("click LSlotPopupType1.ButtonActionClickListener 2");
            RunUntil(() => Layer<LSlotDaoVangType1>() != null, what: "the digging");
            var digging = Layer<LSlotDaoVangType1>();
            // Nothing is clicked: the dig's own timer, given up to 30 s, runs out and opens the
            // turns.
            RunUntil(() => digging.xoCountDown.isCountDone, seconds: 30, what: "the digging's timer");
            // Only opened items count, sorted as text so the order they opened in does not matter:
            // the key's empty text sorts first, then 200, then 600.
            Assert.Equal(new[] { "", "200", "600" }, digging.uiItems.Where(i => i.isOpen).Select(i => i.txtValue.text).OrderBy(t => t));
        }

        [Fact]
        public void Type2BonusBagsAreOpenedAndTheWinShown()
        {
            var slot = OpenSlot<LGameSlot25LineType2>(23);
            // Two digs of 3 each for this bonus.
            StartServer().stack_next_dig = new[] { 3, 3 };
            Do("click LGameSlot25LineType2.ButtonSpinTestClickListener 1");
            RunUntil(() => slot._bonusGame.gameObject.activeSelf, what: "the bonus items");
            Do("click LGameSlot25LineType2._bonusGame.ButtonItemClick LGameSlot25LineType2._bonusGame.uiItems.0");
            RunUntil(() => Layer<LSlotPopupType2>() != null, what: "the bonus popup");
            // Read now, before action 0 opens the bags, for the expected win below.
            var dig = Field<ESSlotType2DiggingBean>(slot, "diggingResult");
            Do("click LSlotPopupType2.ButtonActionClickListener 0");
            RunUntil(() => Layer<LSlotDaoVangType2>() != null, what: "the bags");
            // Issue 26: of the two bags, the first is picked as the timer ends: the second opens
            // only after it.
            var bags = Layer<LSlotDaoVangType2>();
            // Waits for the countdown's last second, then 0.7 s more, so bag 0 is picked just as
            // the timer ends.
            RunUntil(() => bags.xoCountDown.txtCountDown.text == "1", seconds: 30, what: "the bags' last second");
            EngineLoop.Run(0.7f);
            Do("click LSlotDaoVangType2.ButtonItemClickListener LSlotDaoVangType2.uiItems.0");
            EngineLoop.Run(0.9f);
            // 0.9 s after the pick only the picked bag is open; the second is still closed.
            Assert.Single(bags.uiItems, i => i.isOpen);
            RunUntil(() => Layer<LSlotPopupType2>() != null && Layer<LSlotPopupType2>().gFinish.activeSelf, seconds: 30, what: "the win");
            // The win text is the dig's total times 100 in money format; a total of 6 would show
            // 600 formatted.
            Assert.Contains("txtFinishMoney: " + Common.ConvertStringMoney(dig.total * 100), Screen());
            // The local balance takes the win after the popup, so this waits instead of asserting
            // at once.
            RunUntil(() => slot.slotData.myMoney == ServerCoin(), what: "the balance with the dig's win");
        }

        [Fact]
        public void TestSpinGivesFreeSpinsPlayedByTheServer()
        {
            var slot = OpenSlot<LGameSlot20LineType1>(25);
            double before = ServerCoin();
            // Test spin 2 on game 25 gives 5 free spins, which the server plays at once, so the
            // cache holds their results behind the paid one.
            Do("click LGameSlot20LineType1.ButtonSpinTestClickListener 2");
            RunUntil(() => Field<object>(slot, "lastResult") != null, what: "the test spin");
            var results = Settled(slot, before);
            Assert.Equal(5, results[0].freeSpins);
            Assert.True(results.Count > 1);
            // The paid spin and the free spins played are in my history, newest first.
            Do("click LGameSlot20LineType1.ButtonHistoryClickListener");
            RunUntil(() => Layer<LSlotInfoType1>() != null && Screen().Contains("Ván ID"), what: "my history");
            // The history's first row shows results.Count in txtTime and 100 in txtGate, after a
            // page counter of any numbers.
            Assert.Matches("txtPage: \\d+/\\d+\n  txtTime: " + results.Count + "\n  txtGate: 100", Screen());
        }

        [Fact]
        public void InfoShowsHelpMyHistoryTopJackpotAndBigWins()
        {
            var slot = OpenSlot<LGameSlot20LineType1>(21);
            // Test spin 3 wins a jackpot; the wait needs a result whose jackpot is above 0.
            Do("click LGameSlot20LineType1.ButtonSpinTestClickListener 3");
            RunUntil(() => Field<object>(slot, "lastResult") != null && Field<ESSlotType1Result>(slot, "lastResult").jackpot > 0, what: "the jackpot");
            Do("click LGameSlot20LineType1.ButtonInfoClickListener");
            RunUntil(() => Layer<LSlotInfoType1>() != null, what: "the help");
            Assert.True(Layer<LSlotInfoType1>().gHelpContent.activeSelf);
            Do("click LSlotInfoType1.Close");
            Do("click LGameSlot20LineType1.ButtonHistoryClickListener");
            RunUntil(() => Layer<LSlotInfoType1>() != null && Screen().Contains("Ván ID"), what: "my history");
            // Any numbers: this only checks that a history row is shown.
            Assert.Matches("txtTime: \\d+\\n  txtGate: \\d", Screen());
            Do("click LSlotInfoType1.Close");
            Do("click LGameSlot20LineType1.ButtonRankClickListener");
            RunUntil(() => Layer<LSlotInfoType1>() != null && Screen().Contains("Trúng hũ"), what: "the top jackpot");
            // My jackpot row shows the current bet in money format followed by my name.
            Assert.Contains("txtGate: " + Common.ConvertStringMoney(slot.slotData.GetCurrentBet()) + "\n  txtName: " + me, Screen());
            // Some entry of the layer's winList strings names me as a winner.
            Assert.Contains(Field<string[]>(slot, "winList"), w => w.Contains(me + " thắng"));

            // Issue 26: back on the jackpot tab from the big wins, page 1 is asked for again, not the
            // page 2 held redrawn as 1 (type 1, then 2).
            Do("click LSlotInfoType1.Close");
            // Run on the type 1 info layer first, then on type 2's after switching to game 24 on
            // the same account.
            JackpotPageOneAfterTheBigWins<LSlotInfoType1>("LGameSlot20LineType1", 21);
            Do("click LGameSlot20LineType1.Close");
            OpenTile<LGameSlot25LineType2>(24);
            JackpotPageOneAfterTheBigWins<LSlotInfoType2>("LGameSlot25LineType2", 24);
        }

        /// <summary>Wins jackpots for a second page, shows it, goes to the big wins and back.</summary>
        static void JackpotPageOneAfterTheBigWins<TInfo>(string game, int gameId) where TInfo : UILayer
        {
            // The info layer's class name, the root of its click paths.
            string info = typeof(TInfo).Name;
            // Eleven jackpot spins: with a page size of 10 they need more than one page.
            for (int i = 0; i < 11; i++) Do("click " + game + ".ButtonSpinTestClickListener 3");
            // Polls the web API until page 2 of this game's top jackpots has entries.
            RunUntil(() => Api("GetTopJackpotSlot?gameId=" + gameId + "&pageNum=2&pageSize=10").GetProperty("Entities").GetArrayLength() > 0, what: "a second page of jackpots");
            Do("click " + game + ".ButtonRankClickListener");
            RunUntil(() => Layer<TInfo>() != null && Screen().Contains("txtPage: 1/2"), what: "the top jackpot");
            Do("click " + info + ".ButtonNextPageClickListener");
            // Page 2 is shown and loaded before the big wins tab is opened.
            RunUntil(() => Screen().Contains("txtPage: 2/2") && !UILayerController.Instance.IsLoading, what: "page 2");
            Do("click " + info + ".ButtonTopWinSpecialClickListener");
            // The counter is taken with the big wins tab open, right before the jackpot tab click,
            // for the wait below.
            System.Func<int> answers = Count(WebServiceCode.Code.GetTopJackpotSlot);
            Do("click " + info + ".ButtonTopJackpotClickListener");
            RunUntil(() => answers() > 0, what: "page 1 asked for again");
            Assert.Contains("txtPage: 1/2", Screen());
            // A full first page of 10 entries, read from the info layer's private jackpot data;
            // both info layers hold it as the type 1 class.
            Assert.Equal(10, Field<ESSlotType1TopJackpot>(Layer<TInfo>(), "dataJackpot").Entities.Count);
        }

        [Fact]
        public void ChatInTheSlotSendsTrimmedTextOnly()
        {
            OpenSlot<LGameSlot20LineType1>(20);
            Do("click LGameSlot20LineType1.ButtonChatClickListener");
            // The first send holds only spaces: no line with my name and an empty text may appear,
            // while the second message shows without its surrounding spaces.
            Do("type LGameSlot20LineType1.inputChat    ");
            Do("click LGameSlot20LineType1.ButtonSendClickListener");
            Do("type LGameSlot20LineType1.inputChat  xin chao ");
            Do("click LGameSlot20LineType1.ButtonSendClickListener");
            RunUntil(() => Screen().Contains(me + ": </color>xin chao"), what: "the chat line");
            Assert.DoesNotContain(me + ": </color>\n", Screen());
        }

        [Fact]
        public void RunInBackgroundStopsAtTheMoneyLimitOnTheHomeTile()
        {
            OpenSlot<LGameSlot20LineType1>(22);
            // A stop limit 4,000 below the current balance: two losing 2,000 spins reach it.
            double stop = ServerCoin() - 4000;
            Do("click LGameSlot20LineType1.ButtonRunInBackgroundClickListener");
            Do("type LSlotRunBackground.inputMoney " + stop);
            Do("click LSlotRunBackground.BtOkClickListener");
            // Issue 26: a runner brought back after a pause bets from one spin loop (type 1, then 2).
            OneSpinLoopAfterAPause(RunSlotBackground.Instance.dicSlotType1Background[22]);
            RunUntil(() => Screen().Contains("Tự động dừng"), seconds: 30, what: "the stop on the home tile");
            // Wins can carry the balance past the limit before the stop; the check allows up to 20
            // stakes of 2,000, 40,000, beyond it.
            Assert.True(ServerCoin() <= stop + 2000 * 20);
            // The runner is still registered for game 22 after it stops.
            Assert.True(RunSlotBackground.Instance.IsHaveRunBackground(22));

            OpenTile<LGameSlot25LineType2>(24);
            Do("click LGameSlot25LineType2.ButtonRunInBackgroundClickListener");
            // A limit of 0 for the type 2 runner.
            Do("type LSlotRunBackground.inputMoney 0");
            Do("click LSlotRunBackground.BtOkClickListener");
            OneSpinLoopAfterAPause(RunSlotBackground.Instance.dicSlotType2Background[24]);
        }

        static void OneSpinLoopAfterAPause(UILayerSmartfox runner)
        {
            // The runner's live spin loops, as the engine holds its coroutines.
            System.Func<int> loops = () => Field<System.Collections.IList>(runner, "m_Coroutines").Cast<object>()
                .Count(c => Field<object>(c, "m_Root").GetType().Name.Contains("WaitToNextSpin"));
            RunUntil(() => loops() == 1, what: "the runner's spin loop");
            // The room object before the pause; afterwards the runner must hold a different one,
            // meaning it rejoined.
            object room = Field<object>(runner, "roomGame");
            EngineLoop.Pause(true);
            EngineLoop.Pause(false);
            RunUntil(() => Field<object>(runner, "roomGame") != room && loops() > 0, what: "the runner back in its room");
            // One more second of game time for the rejoin's userDidEnter to run before the loops
            // are counted.
            float settled = Time.time + 1;
            RunUntil(() => Time.time >= settled, what: "the runner's userDidEnter");
            Assert.Equal(1, loops());
        }

        [Fact]
        public void BuyingCoinsInASlotIsUnpaid()
        {
            OpenSlot<LGameSlot20LineType1>(20);
            double before = ServerCoin();
            Do("click LGameSlot20LineType1.ButtonPurchaseClickListener");
            // The store's controller is set once it has loaded; the purchase click needs it.
            RunUntil(() => Layer<LInAppPurchase>() != null && Field<object>(Layer<LInAppPurchase>(), "controller") != null, what: "the store");
            Do("click LInAppPurchase.OnPurchaseClicked purchase_package_1");
            EngineLoop.Run(1);
            // Buying package 1 shows no popup and leaves the server balance unchanged.
            Assert.DoesNotContain("== LPopup", Screen());
            Assert.Equal(before, ServerCoin());
        }
    }
}
