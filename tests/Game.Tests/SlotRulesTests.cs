/*
 * Checks the slot models without any UI: the type 1 and type 2 stakes with the jackpot's local
 * growth, and how the JSON spin and bag answers and the SmartFox digging object are read into
 * their classes.
 */
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The rules the slot jobs rest on: the stake, the jackpot's local growth, and the
    /// parsers of the server's spin and digging answers.</summary>
    public class SlotRulesTests
    {
        [Fact]
        public void StakeIsBetPerLineTimesTheLinesChosenAndTheJackpotGrowsByOnePercentOfIt()
        {
            var type1 = new ESSlotType1Data { bets = new List<int> { 100, 1000 }, jackpots = new List<double> { 5000, 50000 }, indexBet = 1 };
            // indexBet 1 picks 1,000, and new type 1 data starts with 20 lines: 1,000 × 20 =
            // 20,000.
            Assert.Equal(20000, type1.GetTotalBet());
            type1.lines.RemoveAll(l => l % 2 == 0);
            // Removing the even lines leaves 10: 1,000 × 10 = 10,000.
            Assert.Equal(10000, type1.GetTotalBet());
            type1.FakeUpdateJackpot();
            // The current level's 50,000 jackpot grows by 1% of the 10,000 stake: 50,100.
            Assert.Equal(50100, type1.GetJackpot());

            var type2 = new ESSlotType2Data { bets = new List<int> { 100 }, lines = new List<int>(), jackpots = new List<double> { 0 } };
            for (int i = 1; i <= 25; i++) type2.lines.Add(i);
            // Type 2's lines are filled by hand here: 100 × 25 = 2,500.
            Assert.Equal(2500, type2.GetTotalBet());
        }

        [Fact]
        public void SpinAndDiggingAnswersParseAsTheLayersReadThem()
        {
            var spin = JsonUtility.FromJson<ESSlotType1Result>(
                "{\"coins\":98000,\"winCoins\":500,\"jackpot\":0,\"freeSpins\":5,\"digging\":1,\"slots\":[1,2,3,4,5,6,7,1,2,3,4,5,6,7,1],"
                + "\"payLines\":[{\"line\":3,\"matched\":[0,6,12]}]}");
            Assert.Equal(15, spin.slots.Count);
            // matched holds cells of the 15-cell grid; with cell = row × 5 + reel, 0, 6 and 12 run
            // diagonally over the first three reels.
            Assert.Equal(new[] { 0, 6, 12 }, spin.payLines[0].matched);
            Assert.Equal(5, spin.freeSpins);

            var dig = new SFSObject();
            dig.PutInt("money", 1200);
            var picks = new SFSArray();
            picks.AddInt(3);
            picks.AddInt(7);
            dig.PutSFSArray("pick", picks);
            var bean = new ESSlotType1DiggingBean(dig);
            Assert.Equal(1200, bean.money);
            // GetValue(1) reads the second pick, 7, and GetValueByIndex(0) the first, 3.
            Assert.Equal(7, bean.GetValue(1));
            Assert.Equal(3, bean.GetValueByIndex(0));

            var bag = JsonUtility.FromJson<ESSlotType2DiggingResult>("{\"money\":300,\"bet\":100,\"diggingBean\":{\"total\":3,\"pickme\":1}}");
            // pickme in the JSON does not fill pickMeBean, which stays empty.
            Assert.Empty(bag.diggingBean.pickMeBean);
            Assert.Equal(3, bag.diggingBean.total);
        }
    }
}
