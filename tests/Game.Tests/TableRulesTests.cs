/*
 * Unit tests that pin down the table rules by building SFS objects and rooms as the server would
 * send them, then asserting what ESRoomList, ESRoomDetail, InviteInLobby, LFillterLobby, CardItem
 * and ESBinhGameOver derive from them. The Room, Card and BinhResult helpers build the fixtures.
 * The filter test calls Boot and then replaces Database.Instance.gameData before it opens the
 * layer, so it works on shared singleton state in that order.
 */
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The rules the table jobs rest on (issue 10): room order, size and minimum money, the lobby
    /// filter, card order, and Mau Binh's game-over reading.
    /// </summary>
    public class TableRulesTests : GameWorld
    {
        /// <summary>
        /// Builds an ESRoom from a fresh SFSRoom that carries a "roomDetails" variable with the
        /// bet, maxBet and solo flag. The tournament flag is written onto esRoomDetail after the
        /// ESRoom is built, so it never goes through the details object.
        /// </summary>
        static ESRoom Room(int id, long bet, int maxBet = 0, bool solo = false, bool tournament = false)
        {
            var details = new SFSObject();
            details.PutLong("roomBet", bet);
            details.PutInt("maxBet", maxBet);
            details.PutBool("isSolo", solo);
            var room = new SFSRoom(id, "r" + id);
            room.SetVariable(new SFSRoomVariable("roomDetails", details));
            var esRoom = new ESRoom(room);
            esRoom.esRoomDetail.isGiaiDau = tournament;
            return esRoom;
        }

        [Fact]
        public void RoomsSortTournamentFirstThenHigherBetThenLowerIdAndSeatFourSoloTwo()
        {
            var list = new ESRoomList(new List<Room>());
            // The expected order is 9, 4, 3, 2, 5. Room 9 is a tournament, so it leads despite its
            // 500 bet. Room 4 has a bet of 0, so it ranks by its maxBet of 100000, above 5000.
            // Rooms 2 and 5 tie at 1000, and the lower id goes first.
            list.rooms.AddRange(new[] { Room(5, 1000), Room(3, 5000), Room(2, 1000), Room(9, 500, tournament: true), Room(4, 0, maxBet: 100000) });
            list.SortListRoom();
            // A room without a bet (Xoc Dia) ranks by its maxBet, and sorted again the order holds.
            Assert.Equal(new[] { 9, 4, 3, 2, 5 }, list.rooms.Select(r => r.room.Id));
            list.SortListRoom();
            Assert.Equal(new[] { 9, 4, 3, 2, 5 }, list.rooms.Select(r => r.room.Id));

            // A plain room seats four and a solo room two. A hidden room instead reports its
            // current UserCount, which is 3 here.
            Assert.Equal(4, Room(1, 1000).GetMaxPlayer());
            Assert.Equal(2, Room(1, 1000, solo: true).GetMaxPlayer());
            ESRoom hidden = Room(1, 1000);
            hidden.room.IsHidden = true;
            hidden.room.UserCount = 3;
            Assert.Equal(3, hidden.GetMaxPlayer());
        }

        [Fact]
        public void MinimumMoneyIsTheExplicitMinimumElseMinBetElseTenTimesTheBet()
        {
            var details = new SFSObject();
            details.PutInt("roomBet", 2000);   // an int read where a long is tried first
            // With only roomBet set to 2000, the minimum falls back to ten times the bet, which is
            // 20000.
            Assert.Equal(20000, new ESRoomDetail(details).GetMinMoney());
            // A minBet, once present, wins over the tenfold rule even though it is lower.
            details.PutInt("minBet", 1000);
            Assert.Equal(1000, new ESRoomDetail(details).GetMinMoney());
            // The same object now holds all three keys, and minMoneyJoin outranks both minBet and
            // the bet.
            details.PutLong("minMoneyJoin", 50000);
            Assert.Equal(50000, new ESRoomDetail(details).GetMinMoney());

            var invite = new InviteInLobby();
            var data = new SFSObject();
            // The invite reads roomBet from a string, so "5000" gives 50000 by the tenfold rule.
            // SetInivite is called again below so that the added minMoneyJoin of 7000 is read and
            // wins.
            data.PutUtfString("roomBet", "5000");
            invite.SetInivite(data);
            Assert.Equal(50000, invite.GetMinMoney());
            data.PutInt("minMoneyJoin", 7000);
            invite.SetInivite(data);
            Assert.Equal(7000, invite.GetMinMoney());
        }

        [Fact]
        public void FilterDropsOptionsTheGameLacksAndAnUnofferedBetAndSavesShownTogglesOnOrOff()
        {
            Boot();
            Database.Instance.gameData = new MGameData();
            // The game's offered bets are only 1000 and 5000, so the filter's 7000 is not among
            // them.
            Database.Instance.gameData.datas.Add(new MGameDataItem { bet = new List<int> { 1000, 5000 } });
            var filter = new DLobbyFillter { roomBet = 7000, dice = 0, solo = 1, pass = 0 };
            bool done = false;
            var layer = (LFillterLobby)UILayerController.Instance.ShowLayer(UILayerKey.LFillterLobby);
            // The callback only sets done, which lets the test confirm that pressing the filter
            // button invokes it.
            layer.Init(filter, new GameClientData { roomSolo = true }, () => done = true);

            // Shown: solo (off) and password (on); the bet 7,000 is not offered, dice and hidden cards not in
            // this game.
            Assert.False(layer.dBet.gameObject.activeSelf);
            Assert.Equal(new[] { "Mức cược", "Phòng khóa", "Phòng đầy", "" }, layer.dMenu.options.Select(o => o.text));
            layer.toggleFillters[1].isOn = true;
            layer.ButtonFillterClickListener();

            Assert.True(done);
            // The fields are listed as roomBet, dice, solo, hide, pass, roomLock and full. The
            // test expects the unoffered 7000 to be saved as 0, and dice and hide, which this game
            // lacks, to read 2.
            Assert.Equal(new[] { 0, 2, 0, 2, 0, 2, 2 }, new[] { filter.roomBet, filter.dice, filter.solo, filter.hide, filter.pass, filter.roomLock, filter.full });
        }

        static CardItem Card(int id)
        {
            var card = new GameObject("card").AddComponent<CardItem>();
            card.id = id;
            // Derives the sprite index and both sort keys from the id in one call.
            Common.ConvertIdCard(id, out card.idSprite, out card.idSortValue, out card.idSortType);
            return card;
        }

        [Fact]
        public void CardsSortByRankUpOrBySuitDownWithTheHigherIdFirstOnATie()
        {
            // id = rank * 4 + suit: 2 and 0 share the lowest rank, 48 and 0 the lowest suit.
            int[] ids = { 0, 5, 7, 48, 2 };
            List<int> Sorted(SortCard.TypeSord type)
            {
                List<CardItem> cards = ids.Select(Card).ToList();
                cards.Sort((a, b) => a.CompareTo(b, type));
                return cards.Select(c => c.id).ToList();
            }
            // Ranks are 0, 1, 1, 12 and 0. Ascending by rank gives the tie 2 before 0, then 7
            // before 5, then 48.
            Assert.Equal(new[] { 2, 0, 7, 5, 48 }, Sorted(SortCard.TypeSord.Value));
            // Suits are 0, 1, 3, 0 and 2. Descending by suit gives 7, 2 and 5, then the suit-0 tie
            // with 48 before 0.
            Assert.Equal(new[] { 7, 2, 5, 48, 0 }, Sorted(SortCard.TypeSord.Type));
        }

        /// <summary>A player's entry of the Mau Binh gameOver as the server builds it.</summary>
        static SFSObject BinhResult(string user, int bonusChi, params int[][] compares)
        {
            var entry = new SFSObject();
            entry.PutUtfString("userName", user);
            entry.PutUtfString("displayName", user);
            entry.PutBool("isBinhLung", false);
            for (int c = 1; c <= 3; c++)
            {
                entry.PutInt("rankChi" + c, c);
                // The cards are 10–14 for chi 1, 20–24 for chi 2 and 30–32 for chi 3, which makes
                // 13 in all. Each compare array gives one result per chi.
                entry.PutIntArray("cardsChi" + c, Enumerable.Range(c * 10, c == 3 ? 3 : 5).ToArray());
            }
            entry.PutInt("numberSap", 0);
            entry.PutUtfString("bonusMoney", "0");
            entry.PutInt("bonusChi", bonusChi);
            entry.PutUtfString("money", "-3000");
            var list = new SFSArray();
            foreach (int[] chi in compares)
            {
                var compare = new SFSObject();
                compare.PutUtfString("userName", "other");
                compare.PutIntArray("compareArrays", chi);
                list.AddSFSObject(compare);
            }
            entry.PutSFSArray("compareList", list);
            return entry;
        }

        [Fact]
        public void MauBinhGameOverSumsEachHandOverTheOpponentsPlusTheBonus()
        {
            var result = new SFSArray();
            // For player a, the per-chi sums are 1 + -1 = 0, -1 + -1 = -2 and -1 + 0 = -1, for a
            // total of -3 with no bonus. For player b, 1 + 1 + 1 = 3 plus the bonusChi of 3 gives
            // 6.
            result.AddSFSObject(BinhResult("a", 0, new[] { 1, -1, -1 }, new[] { -1, -1, 0 }));
            result.AddSFSObject(BinhResult("b", 3, new[] { 1, 1, 1 }));
            var over = new SFSObject();
            over.PutSFSArray("result", result);

            var gameOver = new ESBinhGameOver(over);
            ESPlayerBinhResult a = gameOver.players[0];
            Assert.Equal(-3, a.GetTotalChi());
            Assert.Equal(new[] { 0, -2, -1 }, new[] { a.GetNumberChi(1), a.GetNumberChi(2), a.GetNumberChi(3) });
            Assert.Equal(6, gameOver.players[1].GetTotalChi());
            Assert.True(gameOver.IsHaveBonusChi());
            // The 13 cards in slot order: chi 1, chi 2, then chi 3's three.
            Assert.Equal(new[] { 10, 14, 20, 24, 30, 32 }, new[] { 0, 4, 5, 9, 10, 12 }.Select(a.GetChiCard));
            // An object with no "result" array yields an empty player list.
            Assert.Empty(new ESBinhGameOver(new SFSObject()).players);
        }
    }
}
