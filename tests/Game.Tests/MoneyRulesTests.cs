/*
 * Checks balance and jackpot rules in isolation, without a server. Each test builds its own
 * Database on a new GameObject with a known user and calls its update methods directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MoneyRulesTests : GameWorld
    {
        /// <summary>
        /// The user has uid "u1", which is the name server updates must carry to apply.
        /// </summary>
        Database NewDatabase(double coin)
        {
            Database db = new GameObject("Database").AddComponent<Database>();
            db.SetUserInfo(new MUserLogin { uid = "u1", username = "demo", coin = coin });
            return db;
        }

        [Fact]
        public void ServerBalanceAppliesOnlyForThisUserAndWholeChanges()
        {
            Database db = NewDatabase(1000);
            var seen = new List<double>();
            db.OnUserUpdateEvent += info => seen.Add(info.coin);

            // An update for another name is ignored. 1000.9 truncates to 1000, the same as before,
            // so no event is raised.
            db.UpdateUserInfo(new UserPlayingInfo { userName = "other", coin = 5000 });
            db.UpdateUserInfo(new UserPlayingInfo { userName = "u1", coin = 1000.9 });
            Assert.Equal(1000, db.UserInfo().coin);
            Assert.Empty(seen);

            // 1234.9 becomes 1234 and -50 is clamped to 0; each of these changes raises one event,
            // two in all.
            db.UpdateUserInfo(new UserPlayingInfo { userName = "u1", coin = 1234.9 });
            Assert.Equal(1234, db.UserInfo().coin);
            db.UpdateUserInfo(new UserPlayingInfo { userName = "u1", coin = -50 });
            Assert.Equal(0, db.UserInfo().coin);
            Assert.Equal(2, seen.Count);
        }

        [Fact]
        public void LocalChangeStampsTimeUnlessSkipped()
        {
            Database db = NewDatabase(1000);
            // A fresh Database accepts any time after DateTime.MinValue.
            Assert.True(db.CanUpdateMoney(DateTime.MinValue.AddTicks(1)));

            // Passing true sets the coin without a time stamp, so a time a minute ago is still
            // accepted.
            db.UpdateUserCoin(500, true);
            Assert.Equal(500, db.UserInfo().coin);
            Assert.True(db.CanUpdateMoney(DateTime.Now.AddMinutes(-1)));

            // Without the flag the change stamps the current time: a minute earlier is refused, a
            // minute later accepted.
            db.UpdateUserCoin(700);
            Assert.False(db.CanUpdateMoney(DateTime.Now.AddMinutes(-1)));
            Assert.True(db.CanUpdateMoney(DateTime.Now.AddMinutes(1)));
        }

        [Fact]
        public void TopJackpotByBetKeepsActiveMatchesHighestFirst()
        {
            var jackpot = new WSTopJackpot
            {
                data = new List<WSTopJackpotItem>
                {
                    new WSTopJackpotItem { Id = 1, RoomBet = 100, Amount = 10, Multiple = 1, IsActive = true },
                    new WSTopJackpotItem { Id = 2, RoomBet = -1, Amount = 50, Multiple = 1, IsActive = true },
                    new WSTopJackpotItem { Id = 3, RoomBet = 1000, Amount = 99, Multiple = 1, IsActive = true },
                    new WSTopJackpotItem { Id = 4, RoomBet = 100, Amount = 70, Multiple = 1, IsActive = false },
                }
            };
            // For bet 100, item 3 (bet 1000) and item 4 (inactive) are dropped. Item 2 with
            // RoomBet -1 is kept, and items come highest Amount first: 2 (50), then 1 (10).
            Assert.Equal(new[] { 2, 1 }, jackpot.GetDataByBet(100).ConvertAll(a => a.Id));
        }
    }
}
