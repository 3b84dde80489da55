// Stand-in for the game's servers: the web mini games and the jackpot lists. Mini Poker (5 cards,
// poker hand pays a multiple, royal flush takes the pool), Cao Thap (hi-lo: guess the next card,
// take the pot; three aces take the pool), Dao Mo (5 digs a level, each cell an item with a
// multiple), Lucky Spin (12 sectors), Da Quy (3x3 gems, 8 lines). Every play settles the balance
// and writes the game and mini-game histories; ranks are the day's total winnings. Cards are
// numbered 1..52 as (rank - 2) * 4 + suit + 1, rank 2..14 (ace 14), suit 0..3 (Cao Thap's value_a);
// Mini Poker's item sends them as the table games' ids 0..51 (rank 3 first, 2 last).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Server
{
    public class MiniGameApi
    {
        // GameType of each pool, as the client's jackpot lists use it.
        public const int TypeLuckySpin = 1, TypeCaoThap = 3, TypeMiniPoker = 4, TypeDaQuy = 5, TypeDaoMo = 6;
        static readonly int[] Bets = { 100, 1000, 10000 };

        public static readonly Dictionary<int, string> GameNames = new Dictionary<int, string>
        {
            { 1, "Vòng Quay May Mắn" }, { 3, "Cao Thấp" }, { 4, "Mini Poker" }, { 5, "Đá Quý" }, { 6, "Đào Mỏ" },
            { 1003, "Tiến Lên Miền Nam" }, { 1006, "Mậu Binh" }, { 1013, "Xóc Đĩa" },
            { 3020, "Võ Lâm" }, { 3021, "Hoa Quả" }, { 3022, "Star War" }, { 3023, "Chuẩn Nhân" }, { 3024, "Thủy Hử" }, { 3025, "Cá Mập" },
        };

        static readonly Dictionary<string, int> GameOfCode = new Dictionary<string, int>
        {
            { "MiniPoker", TypeMiniPoker }, { "CaoThap", TypeCaoThap }, { "LuckySpin", TypeLuckySpin }, { "VQMM", TypeLuckySpin },
            { "DaQuy", TypeDaQuy }, { "DaoMo", TypeDaoMo }, { "TaiXiu", 2 }, { "SlotVoLam", 20 },
        };

        class CaoThapRound
        {
            public int Bet;
            public long Pot;
            public int Card;
            public int NumA;
            public int Steps;
            public string Id;
        }

        class DaoMoRound
        {
            public int Bet;
            public int Left;
            public long TotalAdd;
            public string Id;
        }

        readonly State st;

        public MiniGameApi(WebApi web)
        {
            st = web.State;
            foreach (var kv in GameOfCode)
            {
                int type = kv.Value;
                web.Route("GetInfoGame" + kv.Key, true, r => WebApi.Ok(Bets.Select(b => (object)new { money_bet = b, jackpot = st.Jackpot(type, b), multiple = 1 }).ToList()));
                web.Route("GetHistory" + kv.Key, true, r => WebApi.Ok(WebApi.Page(r.User.History("mini" + type), r.Int("pageNum", 1), r.Int("pageSize", 30), "list", "totalCount")));
                web.Route("GetRank" + kv.Key, true, r => WebApi.Ok(Rank(type, r.Get("date"))));
            }
            // The slots (SmartFox side) write each spin and dig to the history GetLogSlot pages, and
            // their jackpots to the list GetTopJackpotSlot pages.
            Server.Sfs.SfsSlotGame.Played = (uid, gameId, stake, betPerLine, win, jackpot) =>
            {
                lock (st.Sync)
                {
                    var a = st.FindById(uid);
                    if (a == null)
                        return;
                    var log = a.History("slot" + gameId);
                    log.Insert(0, new Dictionary<string, object>
                    {
                        { "vanid", "slot_" + (log.Count + 1) },
                        { "datetime", Util.JsonDate(Util.NowMs()) },
                        { "roombet", betPerLine.ToString(CultureInfo.InvariantCulture) },
                        { "addmoney", (win + jackpot).ToString(CultureInfo.InvariantCulture) },
                    });
                    if (jackpot > 0)
                        st.JackpotWins.Insert(0, (3000 + gameId, GameNames.TryGetValue(3000 + gameId, out string name) ? name : "Slot", a.UserName, DateTime.Now, jackpot, betPerLine));
                }
            };
            web.Route("MiniPokerGame", true, MiniPoker);
            web.Route("GameCaoThap", true, CaoThap);
            web.Route("DaoMoGame", true, DaoMo);
            web.Route("LuckySpin", true, LuckySpin);
            web.Route("DaQuyGame", true, DaQuy);
            web.Route("GetTopJackpot", false, r => WebApi.Ok(st.Jackpots.OrderBy(j => j.Key.GameType).ThenBy(j => j.Key.Bet).Select((j, i) => (object)new
            {
                Id = i + 1,
                GameType = j.Key.GameType,
                GameName = GameNames[j.Key.GameType],
                Amount = j.Value,
                RoomBet = j.Key.Bet,
                Multiple = 1,
                IsActive = true,
            }).ToList()));
            web.Route("GetAllTopJackpot", false, r => st.JackpotWins.Select(w => new
            {
                GameName = w.GameName,
                UserName = w.UserName,
                CreatedDate = w.Time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                Amount = w.Amount,
            }).ToList());
            web.Route("GetTopJackpotSlot", false, r =>
            {
                int gameId = r.Int("gameId");
                var page = WebApi.Page(st.JackpotWins.Where(w => w.GameType == 3000 + gameId).Select(w => (object)new
                {
                    CreatedDate = Util.JsonDate(new DateTimeOffset(w.Time).ToUnixTimeMilliseconds()),
                    TransactionExchangeAmount = w.Amount,
                    TransactionEffectedUserName = w.UserName,
                    ReferenceTableName = w.Bet,
                }), r.Int("pageNum", 1), r.Int("pageSize", 10));
                return AccountApi.With(WebApi.Ok(page), "Entities", page["Entities"], "Count", page["Count"]);
            });
            web.Route("GetLogSlot", true, r =>
            {
                var page = WebApi.Page(r.User.History("slot" + r.Int("gameId")), r.Int("pageNum", 1), r.Int("pageSize", 10));
                return AccountApi.With(WebApi.Ok(page), "Entities", page["Entities"], "Count", page["Count"]);
            });
        }

        List<object> Rank(int gameId, string date)
        {
            if (string.IsNullOrEmpty(date))
                date = DateTime.Now.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
            return st.Accounts.Select(a => (a, won: a.History("mini" + gameId).Where(h => (string)h["Day"] == date).Sum(h => Math.Max(0, (long)h["WinloseAmount"]))))
                .Where(x => x.won > 0).OrderByDescending(x => x.won).Take(20)
                .Select(x => (object)new { name = x.a.DisplayName, money = x.won }).ToList();
        }

        static bool ValidBet(int bet) => Bets.Contains(bet);

        static int Rank(int card) => (card - 1) / 4 + 2;

        static int Suit(int card) => (card - 1) % 4;

        /// <summary>The table games' card id 0..51 that Mini Poker sends: rank order 3..A, 2 (2 is 48..51).</summary>
        static int TableId(int card) => (Rank(card) + 10) % 13 * 4 + Suit(card);

        static List<int> Deal(int n) => Enumerable.Range(1, 52).OrderBy(_ => Util.Rand.Next()).Take(n).ToList();

        static readonly string[] HandNames = { "Trượt", "Đôi J+", "Thú", "Sám cô", "Sảnh", "Thùng", "Cù lũ", "Tứ quý", "Thùng phá sảnh", "Nổ hũ" };
        static readonly int[] HandPays = { 0, 2, 5, 8, 13, 20, 50, 150, 1000, 0 };

        static int Evaluate(List<int> cards)
        {
            var ranks = cards.Select(Rank).OrderBy(x => x).ToList();
            bool flush = cards.Select(Suit).Distinct().Count() == 1;
            bool straight = ranks.Distinct().Count() == 5 && (ranks[4] - ranks[0] == 4 || ranks.SequenceEqual(new[] { 2, 3, 4, 5, 14 }));
            var groups = ranks.GroupBy(x => x).Select(g => g.Count()).OrderByDescending(x => x).ToList();
            if (straight && flush) return ranks[0] == 10 ? 9 : 8;
            if (groups[0] == 4) return 7;
            if (groups[0] == 3 && groups[1] == 2) return 6;
            if (flush) return 5;
            if (straight) return 4;
            if (groups[0] == 3) return 3;
            if (groups[0] == 2 && groups[1] == 2) return 2;
            if (groups[0] == 2 && ranks.GroupBy(x => x).First(g => g.Count() == 2).Key >= 11) return 1;
            return 0;
        }

        object MiniPoker(Req r)
        {
            var a = r.User;
            int bet = r.Int("roomBet");
            if (!ValidBet(bet))
                return WebApi.Ok(new { result = 0, msg = "Mức cược không hợp lệ!", item = "" });
            if (a.Coin < bet)
                return WebApi.Ok(new { result = 0, msg = "Bạn không đủ tiền để chơi!", item = "" });
            var cards = Deal(5);
            int result = Evaluate(cards);
            st.FeedJackpot(TypeMiniPoker, bet, bet);
            long add = result == 9 ? st.WinJackpot(a, TypeMiniPoker, bet, "Mini Poker") : (long)bet * HandPays[result];
            string round = Util.Digits(9);
            st.GameMoney(a, "Mini Poker", round, add - bet);
            st.MiniHistory(a, TypeMiniPoker, round, HandNames[result], bet, add - bet);
            return WebApi.Ok(new
            {
                result,
                msg = HandNames[result],
                resultDes = HandNames[result],
                soTienCuoc = bet,
                userMoney = a.Coin.ToString(),
                jackpot = st.Jackpot(TypeMiniPoker, bet).ToString(),
                item = string.Join(",", cards.Select(TableId)),
                moneyAdd = add,
                money_jackpot = st.Jackpot(TypeMiniPoker, bet).ToString(),
            });
        }

        object CaoThapAnswer(Account a, CaoThapRound g, int resultIndex, string des, int bigWin = 0)
        {
            int rank = g == null ? 0 : Rank(g.Card);
            int higher = 14 - rank, lower = rank - 2;
            return WebApi.Ok(new
            {
                resultIndex,
                value_a = g?.Card ?? 53,
                bet = g?.Bet ?? 0,
                resultDes = des,
                soTienCuoc = g?.Bet ?? 0,
                userMoney = a.Coin.ToString(),
                numA = g?.NumA ?? 0,
                moneyJackpot = st.Jackpot(TypeCaoThap, g?.Bet ?? 1000).ToString(),
                moneyAdd = (g?.Pot ?? 0).ToString(),
                moneyHigh = (g == null || higher == 0 ? 0 : g.Pot * 12 * 9 / (10 * higher)).ToString(),
                moneyLow = (g == null || lower == 0 ? 0 : g.Pot * 12 * 9 / (10 * lower)).ToString(),
                bigWin,
                moneyBigWin = (g?.Pot ?? 0).ToString(),
                timeLeft = 120,
            });
        }

        /// <summary>bet: 3 play, 1 higher, 0 lower, 2 take the pot.</summary>
        object CaoThap(Req r)
        {
            var a = r.User;
            var g = a.CaoThap as CaoThapRound;
            int action = r.Int("bet", -1);
            if (action == 3)
            {
                int bet = r.Int("roomBet");
                if (g != null)
                    return CaoThapAnswer(a, g, -1, "Bạn đang trong một ván chơi!");
                if (!ValidBet(bet) || a.Coin < bet)
                    return CaoThapAnswer(a, null, -1, "Bạn không đủ tiền để chơi!");
                g = new CaoThapRound { Bet = bet, Pot = bet, Card = Deal(1)[0], Id = Util.Digits(9) };
                g.NumA = Rank(g.Card) == 14 ? 1 : 0;
                a.CaoThap = g;
                st.FeedJackpot(TypeCaoThap, bet, bet);
                st.GameMoney(a, "Cao Thấp", g.Id, -bet);
                return CaoThapAnswer(a, g, 1, "Bắt đầu");
            }
            if (g == null)
                return CaoThapAnswer(a, null, -1, "Chưa bắt đầu ván chơi!");
            if (action == 2)
            {
                a.CaoThap = null;
                bool big = g.Pot >= 20L * g.Bet;
                st.GameMoney(a, "Cao Thấp", g.Id, g.Pot);
                st.MiniHistory(a, TypeCaoThap, g.Id, "Ăn " + g.Pot.ToString("N0"), g.Bet, g.Pot - g.Bet);
                return CaoThapAnswer(a, g, 2, "Bạn nhận được " + g.Pot.ToString("N0"), big ? 1 : 0);
            }
            if (action != 0 && action != 1)
                return CaoThapAnswer(a, g, -1, "Thao tác không hợp lệ!");
            int rank = Rank(g.Card), higher = 14 - rank, lower = rank - 2;
            long win = action == 1 ? (higher == 0 ? 0 : g.Pot * 12 * 9 / (10 * higher)) : (lower == 0 ? 0 : g.Pot * 12 * 9 / (10 * lower));
            int next = Deal(52).First(c => c != g.Card);
            int nr = Rank(next);
            g.Card = next;
            g.Steps++;
            if (nr == rank)
                return CaoThapAnswer(a, g, 1, "Hòa");
            if ((action == 1 && nr > rank) || (action == 0 && nr < rank))
            {
                g.Pot = win;
                if (nr == 14 && ++g.NumA == 3)
                    g.Pot += st.WinJackpot(a, TypeCaoThap, g.Bet, "Cao Thấp");
                return CaoThapAnswer(a, g, 1, "Đúng");
            }
            a.CaoThap = null;
            st.MiniHistory(a, TypeCaoThap, g.Id, "Thua", g.Bet, -g.Bet);
            g.Pot = 0;
            return CaoThapAnswer(a, g, 0, "Bạn đã thua!");
        }

        // Tenths of the stake paid by items 1..8; item 9 takes the pool.
        static readonly int[] DigPays = { 0, 0, 1, 1, 2, 4, 8, 40 };
        static readonly string[] DigNames = { "Đá", "Đồng", "Bạc", "Vàng", "Ngọc", "Ruby", "Kim cương", "Rương báu", "Hũ vàng" };

        static int DigItem()
        {
            int x = Util.Rand.Next(1000);
            if (x == 0) return 9;
            // Item k + 1 comes with chance (15 - 2k) / 64: the cheap items are the common ones.
            return 8 - (int)Math.Floor(Math.Sqrt(Util.Rand.Next(64)));
        }

        object DaoMoAnswer(Account a, DaoMoRound g, int bet, int result, string msg, long add, bool over, bool jackpot = false, bool big = false) => WebApi.Ok(new
        {
            result,
            msg,
            userMoney = a.Coin.ToString(),
            jackpot = st.Jackpot(TypeDaoMo, bet).ToString(),
            moneyAdd = add.ToString(),
            totalMoneyBet = (g?.Bet ?? 0).ToString(),
            totalMoneyAdd = (g?.TotalAdd ?? 0).ToString(),
            soTienCuoc = bet,
            soLuotCon = g?.Left ?? 0,
            resultOpen = over ? Enumerable.Range(0, 25).Select(_ => DigItem()).ToList() : new List<int>(),
            is_jackpot = jackpot,
            is_bigwin = big,
            gameId = g?.Id ?? "",
        });

        /// <summary>bet: 1 enter (pay the stake, 5 digs), 0 dig a cell, 2 leave.</summary>
        object DaoMo(Req r)
        {
            var a = r.User;
            var g = a.DaoMo as DaoMoRound;
            int bet = r.Int("roomBet"), action = r.Int("bet", -1);
            if (action == 1)
            {
                if (g != null)
                    return DaoMoAnswer(a, g, g.Bet, -1, "Bạn đang ở dưới hầm!", 0, false);
                if (!ValidBet(bet) || a.Coin < bet)
                    return DaoMoAnswer(a, null, bet, -1, "Bạn không đủ tiền để chơi!", 0, false);
                g = new DaoMoRound { Bet = bet, Left = 5, Id = Util.Digits(9) };
                a.DaoMo = g;
                st.FeedJackpot(TypeDaoMo, bet, bet);
                st.GameMoney(a, "Đào Mỏ", g.Id, -bet);
                return DaoMoAnswer(a, g, bet, 0, "Xuống hầm! Bạn có 5 lượt đào.", 0, false);
            }
            if (g == null)
                return DaoMoAnswer(a, null, bet, -1, "Hãy xuống hầm trước khi đào!", 0, false);
            if (action == 2)
            {
                a.DaoMo = null;
                st.MiniHistory(a, TypeDaoMo, g.Id, "Lên hầm", g.Bet, g.TotalAdd - g.Bet);
                return DaoMoAnswer(a, g, g.Bet, 0, "Bạn đã lên hầm, thắng " + g.TotalAdd.ToString("N0"), 0, true);
            }
            if (action != 0)
                return DaoMoAnswer(a, g, g.Bet, -1, "Thao tác không hợp lệ!", 0, false);
            int item = DigItem();
            bool jackpot = item == 9;
            long add = jackpot ? st.WinJackpot(a, TypeDaoMo, g.Bet, "Đào Mỏ") : (long)g.Bet * DigPays[item - 1] / 10;
            g.TotalAdd += add;
            g.Left--;
            if (add > 0)
                st.GameMoney(a, "Đào Mỏ", g.Id, add);
            bool over = g.Left == 0;
            if (over)
            {
                a.DaoMo = null;
                st.MiniHistory(a, TypeDaoMo, g.Id, "Hết lượt", g.Bet, g.TotalAdd - g.Bet);
            }
            return DaoMoAnswer(a, g, g.Bet, item, DigNames[item - 1] + (add > 0 ? " +" + add.ToString("N0") : ""), add, over, jackpot, add >= 4L * g.Bet);
        }

        // Tenths of the stake paid by each of the 12 sectors; the last one takes the pool. The answer's
        // resultIndex is the sector 1..12 (0: no spin, the message says why).
        static readonly int[] SpinPays = { 0, 5, 10, 0, 20, 0, 5, 30, 0, 10, 0, -1 };

        object LuckySpin(Req r)
        {
            var a = r.User;
            int bet = r.Int("roomBet");
            if (!ValidBet(bet) || a.Coin < bet)
                return WebApi.Ok(new { resultIndex = 0, msg = "Bạn không đủ tiền để chơi!" });
            int idx = Util.Rand.Next(100000) == 0 ? 11 : Util.Rand.Next(11);
            st.FeedJackpot(TypeLuckySpin, bet, bet);
            long add = SpinPays[idx] < 0 ? st.WinJackpot(a, TypeLuckySpin, bet, "Vòng Quay May Mắn") : (long)bet * SpinPays[idx] / 10;
            string round = Util.Digits(9);
            string des = add > 0 ? "Thắng" : "Chúc may mắn lần sau";
            st.GameMoney(a, "Vòng Quay", round, add - bet);
            st.MiniHistory(a, TypeLuckySpin, round, add > 0 ? "Thắng " + add.ToString("N0") : des, bet, add - bet);
            return WebApi.Ok(new
            {
                numberSpin = 0,
                resultIndex = idx + 1,
                msg = des,
                resultDes = des,
                timeSpin = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture),
                soTienCuoc = bet,
                userMoney = a.Coin.ToString(),
                jackpot = st.Jackpot(TypeLuckySpin, bet).ToString(),
                moneyAdd = add.ToString(),
            });
        }

        // The 3x3 cells row by row; lines 1..8: the rows, the columns, the two diagonals.
        static readonly int[][] GemLines =
        {
            new[] { 0, 1, 2 }, new[] { 3, 4, 5 }, new[] { 6, 7, 8 }, new[] { 0, 3, 6 },
            new[] { 1, 4, 7 }, new[] { 2, 5, 8 }, new[] { 0, 4, 8 }, new[] { 2, 4, 6 },
        };
        // Multiple paid by three equal gems on a line, by gem 0..5; nine gems 5 take the pool.
        static readonly int[] GemPays = { 3, 5, 10, 20, 50, 100 };

        /// <summary>line: the chosen lines "1-3-5"; the stake is roomBet per line. The answer's
        /// diamond_mobile lists the nine gems column by column (the client lays them out transposed)
        /// and line the winning lines, both dash-separated; no gems when refused.</summary>
        object DaQuy(Req r)
        {
            var a = r.User;
            int bet = r.Int("roomBet");
            var lines = r.Get("line").Split('-', ',').Select(x => int.TryParse(x, out int v) ? v : 0)
                .Where(v => v >= 1 && v <= GemLines.Length).Distinct().ToList();
            long stake = (long)bet * lines.Count;
            if (!ValidBet(bet) || lines.Count == 0)
                return WebApi.Ok(new { result = 0, msg = "Mức cược không hợp lệ!", diamond_mobile = "" });
            if (a.Coin < stake)
                return WebApi.Ok(new { result = 0, msg = "Bạn không đủ tiền để chơi!", diamond_mobile = "" });
            var gems = Enumerable.Range(0, 9).Select(_ => Util.Rand.Next(GemPays.Length)).ToArray();
            st.FeedJackpot(TypeDaQuy, bet, stake);
            long add = 0;
            bool jackpot = false;
            var won = new List<int>();
            foreach (int l in lines)
            {
                var cells = GemLines[l - 1];
                if (gems[cells[0]] != gems[cells[1]] || gems[cells[1]] != gems[cells[2]])
                    continue;
                won.Add(l);
                add += (long)bet * GemPays[gems[cells[0]]];
            }
            if (gems.All(x => x == GemPays.Length - 1))
            {
                add += st.WinJackpot(a, TypeDaQuy, bet, "Đá Quý");
                jackpot = true;
            }
            string round = Util.Digits(9);
            st.GameMoney(a, "Đá Quý", round, add - stake);
            st.MiniHistory(a, TypeDaQuy, round, won.Count > 0 ? "Ăn " + won.Count + " dòng" : "Trượt", stake, add - stake);
            return WebApi.Ok(new
            {
                result = won.Count,
                msg = add > 0 ? "Thắng" : "Chúc may mắn lần sau",
                soTienCuoc = stake,
                userMoney = a.Coin.ToString(),
                line = string.Join("-", won),
                moneyAdd = (double)add,
                money_jackpot = st.Jackpot(TypeDaQuy, bet).ToString(),
                is_jackpot = jackpot,
                is_bigwin = add >= 20 * stake,
                diamond_mobile = string.Join("-", Enumerable.Range(0, 9).Select(i => gems[i % 3 * 3 + i / 3])),
            });
        }
    }
}
