// Stand-in for the game's servers: the Tai Xiu round, on the server's clock. A round is betting
// (taixiu_bet_seconds), refund (taixiu_refund_seconds: the larger side's excess is handed back in
// proportion to each bet on it), then result (taixiu_result_seconds: three dice, total above 10 is
// Tai; a winning bet is paid twice its stake left after the refund). A few house bets each second
// fill both sides. Twenty past rounds (random dice, no bets) are there from the start. Answers the
// Tai Xiu web API calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace Server
{
    public class TaiXiu
    {
        class Bet
        {
            public Account User;
            public string Name;
            public bool Tai;
            public long Amount;
            public long Refund;
            public long Win;
            public long Time;
        }

        class Round
        {
            public int Id;
            public long Start;
            public long Finish;
            public int Phase;
            public int[] Dice = { 0, 0, 0 };
            public List<Bet> Bets = new List<Bet>();

            public long Total(bool tai) => Bets.Where(b => b.Tai == tai).Sum(b => b.Amount);
            public long Refunded(bool tai) => Bets.Where(b => b.Tai == tai).Sum(b => b.Refund);
            public int Players(bool tai) => Bets.Where(b => b.Tai == tai).Select(b => b.Name).Distinct().Count();
            public bool TaiWins => Dice.Sum() > 10;
        }

        readonly State st;
        readonly List<Round> done = new List<Round>();
        Round cur;
        DateTime phaseEnd;
        Timer timer;

        public TaiXiu(WebApi web)
        {
            st = web.State;
            web.Route("GetTaiXiuCountDown", false, CountDown);
            web.Route("GetTaiXiuYourBid", true, r => WebApi.Ok(new
            {
                currency = "GO",
                uval = Mine(r.User, false),
                oval = Mine(r.User, true),
                currentBlance = r.User.Coin,
                login = true,
            }));
            web.Route("GetTaiXiuHistory", false, r => WebApi.Ok(new
            {
                records = done.Take(20).Select(x => new { dice_total = x.Dice.Sum(), sessid = x.Id }).ToList(),
            }));
            web.Route("BetTaiXiuTai", true, r => PlaceBet(r, true));
            web.Route("BetTaiXiuXiu", true, r => PlaceBet(r, false));
            web.Route("GetTaiXiuResult", true, Result);
            web.Route("GetTaiXiuStatistic", false, r => WebApi.Ok(done.Take(100).Select(x => (object)new
            {
                DiceNumber1 = x.Dice[0],
                DiceNumber2 = x.Dice[1],
                DiceNumber3 = x.Dice[2],
                Id = x.Id,
                StartedTime = Util.JsonDate(x.Start),
                FinishedTime = Util.JsonDate(x.Finish),
                BetResult = x.TaiWins,
            }).ToList()));
            web.Route("GetTaiXiuDetail", false, Detail);
            web.Route("GetTaiXiuMyHistory", true, r => WebApi.Ok(WebApi.Page(r.User.History("taixiu"), r.Int("pageNum", 1), r.Int("pageSize", 10), "list", "totalCount")));
            web.Route("GetTaiXiuEvent", false, r => AccountApi.With(WebApi.Ok(), "HasEventTX", true, "UrlEventTX", st.Settings.BaseUrl + "event/taixiu",
                "ImageEventTX", st.Settings.BaseUrl + "icons/event_taixiu.png", "NameEventTX", "Sự kiện Tài Xỉu"));
        }

        public void Start()
        {
            lock (st.Sync)
            {
                // The rounds played before this start, with their own dice and no bets: the client
                // shows a row of past results as soon as it opens.
                long ms = Util.NowMs();
                int length = (st.Settings.taixiu_bet_seconds + st.Settings.taixiu_refund_seconds + st.Settings.taixiu_result_seconds) * 1000;
                for (int i = 0; i < 20; i++)
                {
                    var old = new Round { Id = 100001 + i, Start = ms - (20 - i) * length, Phase = 2 };
                    old.Finish = old.Start + length;
                    old.Dice = new[] { 1 + Util.Rand.Next(6), 1 + Util.Rand.Next(6), 1 + Util.Rand.Next(6) };
                    done.Insert(0, old);
                }
                NewRound(DateTime.UtcNow);
            }
            timer = new Timer(_ => { lock (st.Sync) Tick(DateTime.UtcNow); }, null, 1000, 1000);
        }

        void NewRound(DateTime now)
        {
            cur = new Round { Id = (done.Count > 0 ? done[0].Id : 100000) + 1, Start = Util.NowMs() };
            phaseEnd = now.AddSeconds(st.Settings.taixiu_bet_seconds);
        }

        void Tick(DateTime now)
        {
            if (cur.Phase == 0 && Util.Rand.Next(3) == 0)
            {
                bool tai = Util.Rand.Next(2) == 0;
                cur.Bets.Add(new Bet { Name = "khach" + Util.Rand.Next(100, 999), Tai = tai, Amount = 1000 * (1 + Util.Rand.Next(50)), Time = Util.NowMs() });
            }
            if (now < phaseEnd)
                return;
            if (cur.Phase == 0)
            {
                cur.Phase = 1;
                Refund();
                phaseEnd = now.AddSeconds(st.Settings.taixiu_refund_seconds);
            }
            else if (cur.Phase == 1)
            {
                cur.Phase = 2;
                Settle();
                phaseEnd = now.AddSeconds(st.Settings.taixiu_result_seconds);
            }
            else
            {
                NewRound(now);
            }
        }

        void Refund()
        {
            long tai = cur.Total(true), xiu = cur.Total(false);
            if (tai == xiu)
                return;
            bool big = tai > xiu;
            long bigTotal = Math.Max(tai, xiu), excess = bigTotal - Math.Min(tai, xiu);
            foreach (var b in cur.Bets.Where(b => b.Tai == big))
            {
                b.Refund = b.Amount * excess / bigTotal;
                if (b.User != null)
                    b.User.Coin += b.Refund;
            }
        }

        void Settle()
        {
            cur.Dice = new[] { 1 + Util.Rand.Next(6), 1 + Util.Rand.Next(6), 1 + Util.Rand.Next(6) };
            cur.Finish = Util.NowMs();
            bool taiWins = cur.TaiWins;
            foreach (var b in cur.Bets)
            {
                if (b.Tai == taiWins)
                    b.Win = 2 * (b.Amount - b.Refund);
            }
            foreach (var grp in cur.Bets.Where(b => b.User != null).GroupBy(b => b.User))
            {
                var a = grp.Key;
                long staked = grp.Sum(b => b.Amount - b.Refund), win = grp.Sum(b => b.Win);
                a.Coin += win;
                a.History("HistoryGame").Insert(0, new Dictionary<string, object>
                {
                    { "TransactionNote", "Tài Xỉu:" + cur.Id },
                    { "CreatedDate", Util.JsonDate(Util.NowMs()) },
                    { "TransactionExchangeAmount", win - staked },
                    { "TransactionNewAmount", a.Coin.ToString() },
                });
                st.MiniHistory(a, 2, cur.Id.ToString(), taiWins ? "Tài" : "Xỉu", staked, win - staked);
                foreach (var b in grp)
                {
                    a.History("taixiu").Insert(0, new Dictionary<string, object>
                    {
                        { "GameId", cur.Id },
                        { "BetTime", Util.JsonDate(b.Time) },
                        { "ResultText", string.Join("-", cur.Dice) + " " + (taiWins ? "Tài" : "Xỉu") },
                        { "BetAmount", b.Amount },
                        { "RefundAmount", b.Refund },
                        { "WinloseAmount", b.Win - (b.Amount - b.Refund) },
                        { "BetFor", b.Tai },
                        { "BetResult", b.Tai == taiWins },
                    });
                }
            }
            done.Insert(0, cur);
            if (done.Count > 200)
                done.RemoveAt(done.Count - 1);
        }

        long Mine(Account a, bool tai) => cur.Bets.Where(b => b.User == a && b.Tai == tai).Sum(b => b.Amount - b.Refund);

        object CountDown(Req r)
        {
            string left = Math.Max(0, (int)Math.Ceiling((phaseEnd - DateTime.UtcNow).TotalSeconds)).ToString(CultureInfo.InvariantCulture);
            return WebApi.Ok(new
            {
                IsMaintainance = false,
                countdown = cur.Phase == 0 ? left : "0",
                scountdown = cur.Phase == 2 ? left : "0",
                scountdown_delay = cur.Phase == 1 ? left : "0",
                diceId = cur.Id,
                login = r.User != null,
                onum = cur.Players(true),
                oval = cur.Total(true) - cur.Refunded(true),
                unum = cur.Players(false),
                uval = cur.Total(false) - cur.Refunded(false),
                payment = cur.Phase.ToString(),
                result = cur.Phase == 2 ? cur.Dice : new[] { 0, 0, 0 },
            });
        }

        object PlaceBet(Req r, bool tai)
        {
            var a = r.User;
            long amount = r.Money("amount");
            string fail = null;
            if (cur.Phase != 0)
                fail = "Đã hết thời gian đặt cửa!";
            else if (amount <= 0)
                fail = "Số tiền cược không hợp lệ!";
            else if (amount > a.Coin)
                fail = "Không đủ tiền!";
            else if (cur.Bets.Any(b => b.User == a && b.Tai != tai))
                fail = "Bạn đã đặt cửa " + (tai ? "Xỉu" : "Tài") + " trong phiên này!";
            if (fail != null)
                return WebApi.Ok(new { status = false, failed = fail, success = "" }, fail);
            a.Coin -= amount;
            a.VipPoint += amount / 100;
            cur.Bets.Add(new Bet { User = a, Name = a.UserName, Tai = tai, Amount = amount, Time = Util.NowMs() });
            return WebApi.Ok(new { status = true, failed = "", success = "Đặt cược thành công!" }, "Đặt cược thành công!");
        }

        Round Find(string id) => int.TryParse(id, out int n) ? (cur.Id == n ? cur : done.FirstOrDefault(x => x.Id == n)) : null;

        object Result(Req r)
        {
            var round = Find(r.Get("gameId"));
            if (round == null)
                return WebApi.Err(1, "Phiên không tồn tại!");
            var mine = round.Bets.Where(b => b.User == r.User).ToList();
            return WebApi.Ok(new
            {
                refundBido = mine.Where(b => b.Tai).Sum(b => b.Refund),
                refundBidu = mine.Where(b => !b.Tai).Sum(b => b.Refund),
                winAmount = mine.Sum(b => b.Win),
            });
        }

        object Detail(Req r)
        {
            var round = Find(r.Get("gameId"));
            if (round == null || round.Phase != 2)
                return WebApi.Err(1, "Phiên không tồn tại hoặc chưa có kết quả!");
            int page = Math.Max(1, r.Int("pageNum", 1)), size = Math.Max(1, r.Int("pagesize", r.Int("pageSize", 10)));
            object Rows(bool tai) => round.Bets.Where(b => b.Tai == tai).OrderBy(b => b.Time).Skip((page - 1) * size).Take(size).Select(b => new
            {
                CreatedBy = b.Name,
                BetTime = Util.JsonDate(b.Time),
                BetAmount = b.Amount,
                RefundAmount = b.Refund,
                WinloseAmount = b.Win - (b.Amount - b.Refund),
            }).ToList();
            return WebApi.Ok(new
            {
                total = Math.Max(round.Bets.Count(b => b.Tai), round.Bets.Count(b => !b.Tai)),
                data = new
                {
                    tai = Rows(true),
                    xiu = Rows(false),
                    DiceNumber1 = round.Dice[0],
                    DiceNumber2 = round.Dice[1],
                    DiceNumber3 = round.Dice[2],
                    totalBetTai = round.Total(true),
                    totalRefunTai = round.Refunded(true),
                    totalBetXiu = round.Total(false),
                    totalRefunXiu = round.Refunded(false),
                    StartedTime = DateTimeOffset.FromUnixTimeMilliseconds(round.Start).LocalDateTime.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture),
                    sess_code = round.Id.ToString(),
                },
            });
        }
    }
}
