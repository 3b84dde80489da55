// Stand-in for the game's servers: the in-memory state behind every answer (accounts, sessions,
// OTPs, captchas, balances, safe, wallets, mail, histories, game locks, gift codes, jackpots), the
// game catalogue, and the seed accounts. One lock (Sync) guards it all.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Server
{
    public class Mail
    {
        public int Id;
        public string Sender;
        public string Subject;
        public string Body;
        public long Time;
        public bool Read;
    }

    public class Account
    {
        public int Id;
        public string UserName;
        public string Password;
        public string DisplayName;
        public string Phone = "";
        public string Email = "";
        public string AvatarUrl;
        public long Coin;
        public long Safe;
        public long VipPoint;
        public bool TwoFactor;
        public bool ForceChangePass;
        public bool IsAgent;
        public int AgentLevel;
        public string LatestGame = "";
        public Dictionary<int, long> Wallets = new Dictionary<int, long>();
        public HashSet<string> LockedGames = new HashSet<string>();
        public List<Mail> Mails = new List<Mail>();
        public Dictionary<string, List<Dictionary<string, object>>> Histories = new Dictionary<string, List<Dictionary<string, object>>>();
        public Dictionary<string, string> Otps = new Dictionary<string, string>();
        public string PendingPhone;
        public string Token;
        public string SessionId;
        public string GameToken;
        public object CaoThap;
        public object DaoMo;

        public int VipIndex => State.VipIndex(VipPoint);

        public List<Dictionary<string, object>> History(string kind)
        {
            if (!Histories.TryGetValue(kind, out var list))
                Histories[kind] = list = new List<Dictionary<string, object>>();
            return list;
        }
    }

    /// <summary>A tile of the home screen: category, id, name, status, wallet and tab.</summary>
    public class GameDef
    {
        public int Cate;
        public int Id;
        public string Name;
        public int Status;
        public int WalletId;
        public int Tab;
    }

    public static class Util
    {
        public static readonly Random Rand = new Random();

        public static long NowMs() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        /// <summary>The "/Date(ms)/" form every history class of the client unwraps.</summary>
        public static string JsonDate(long ms) => "/Date(" + ms + ")/";

        public static string Digits(int n)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < n; i++)
                sb.Append((char)('0' + Rand.Next(10)));
            return sb.ToString();
        }

        public static string Md5(string s)
        {
            var bytes = MD5.HashData(Encoding.UTF8.GetBytes(s));
            return Convert.ToHexString(bytes).ToLowerInvariant();
        }

        public static bool AllDigits(string s) => !string.IsNullOrEmpty(s) && s.All(char.IsDigit);

        public static long ParseMoney(string s)
        {
            if (string.IsNullOrEmpty(s))
                return -1;
            s = s.Replace(".", "").Replace(",", "").Trim();
            return long.TryParse(s, out long v) ? v : -1;
        }
    }

    public class State
    {
        // Categories of the tiles (the client's ESCategory): card games over SmartFox, slots,
        // web mini games (opened through MenuMiniGame with id + 100), and web partner games.
        public const int CateCardGames = 1;
        public const int CateSlots = 3;
        public const int CateSport = 4;
        public const int CateCockFight = 5;
        public const int CateMiniGames = 7;

        // Wallets: 2 is the main GO balance (Account.Coin); the others hold partner-game money.
        public const int WalletGo = 2;
        public static readonly Dictionary<int, (string Name, int Rate, string Hint)> WalletTypes = new Dictionary<int, (string, int, string)>
        {
            { 2, ("GO", 1, "") },
            { 3, ("SLOT", 1, "") },
            { 4, ("THỂ THAO", 1000, "Số GO chuyển vào phải chia hết cho 1.000") },
            { 5, ("ĐÁ GÀ", 1, "") },
        };

        public static readonly long[] VipThresholds = { 0, 100000, 500000, 2000000, 10000000, 50000000, 200000000 };
        public static readonly string[] VipNames = { "Đá", "Đồng", "Bạc", "Vàng", "Bạch kim", "Kim cương", "Ngọc bảo" };

        public static int VipIndex(long point)
        {
            int idx = 0;
            for (int i = 0; i < VipThresholds.Length; i++)
                if (point >= VipThresholds[i])
                    idx = i;
            return idx;
        }

        public readonly object Sync = new object();
        public readonly Settings Settings;
        public readonly List<Account> Accounts = new List<Account>();
        public readonly Dictionary<string, Account> Tokens = new Dictionary<string, Account>();
        public readonly List<GameDef> Games = new List<GameDef>();
        public readonly Dictionary<string, long> GiftCodes = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
        public readonly HashSet<string> UsedCards = new HashSet<string>();
        public readonly Dictionary<(int GameType, int Bet), long> Jackpots = new Dictionary<(int, int), long>();
        public readonly List<(int GameType, string GameName, string UserName, DateTime Time, long Amount, long Bet)> JackpotWins = new List<(int, string, string, DateTime, long, long)>();
        public readonly List<Dictionary<string, string>> UserConfigs = new List<Dictionary<string, string>>();
        int nextAccountId = 1001;
        int nextMailId = 1;

        public State(Settings settings)
        {
            Settings = settings;
            SeedGames();
            foreach (int bet in new[] { 100, 1000, 10000 })
            {
                foreach (int type in new[] { 1, 3, 4, 5, 6, 1003, 1006, 1013, 3020, 3021, 3022, 3023, 3024, 3025 })
                    Jackpots[(type, bet)] = bet * 5000L;
            }
            GiftCodes["WELCOME"] = 20000;
            GiftCodes["GIFT10K"] = 10000;
            GiftCodes["GIFT50K"] = 50000;

            var demo = AddAccount("demo", "123456", 5000000);
            demo.Phone = "0912345678";
            demo.VipPoint = 600000;
            var demo2 = AddAccount("demo2", "123456", 1000000);
            demo2.Phone = "0987654321";
            var agent = AddAccount("daily1", "123456", 20000000);
            agent.DisplayName = "Đại lý Một";
            agent.Phone = "0901111111";
            agent.IsAgent = true;
            agent.AgentLevel = 1;
            var otp = AddAccount("demo2fa", "123456", 1000000);
            otp.Phone = "0902222222";
            otp.TwoFactor = true;
            var force = AddAccount("demoforce", "123456", 1000000);
            force.ForceChangePass = true;
            AddAccount("demovip", "123456", 1000000).VipPoint = VipThresholds[VipThresholds.Length - 1];
        }

        void SeedGames()
        {
            void G(int cate, int id, string name, int status, int wallet, int tab) =>
                Games.Add(new GameDef { Cate = cate, Id = id, Name = name, Status = status, WalletId = wallet, Tab = tab });
            // Status: 0 new, 1 maintain, 2 hot, 3 coming soon, 4 normal (ESGameIconStatus).
            G(CateMiniGames, 2, "Tài Xỉu", 2, WalletGo, 7);
            G(CateMiniGames, 4, "Mini Poker", 2, WalletGo, 7);
            G(CateMiniGames, 3, "Cao Thấp", 4, WalletGo, 7);
            G(CateMiniGames, 6, "Đào Mỏ", 0, WalletGo, 7);
            G(CateMiniGames, 1, "Vòng Quay May Mắn", 3, WalletGo, 7);
            G(CateMiniGames, 5, "Đá Quý", 3, WalletGo, 7);
            G(CateCardGames, 16, "Sâm Lốc", 2, WalletGo, 2);
            G(CateCardGames, 6, "Mậu Binh", 4, WalletGo, 2);
            G(CateCardGames, 13, "Xóc Đĩa", 2, WalletGo, 2);
            G(CateCardGames, 18, "Bầu Cua", 4, WalletGo, 2);
            G(CateCardGames, 3, "Tiến Lên Miền Nam", 4, WalletGo, 2);
            G(CateCardGames, 5, "Phỏm", 1, WalletGo, 2);
            G(CateSlots, 20, "Võ Lâm", 2, WalletGo, 3);
            G(CateSlots, 21, "Hoa Quả", 4, WalletGo, 3);
            G(CateSlots, 22, "Star War", 4, WalletGo, 3);
            G(CateSlots, 23, "Chuẩn Nhân", 0, WalletGo, 3);
            G(CateSlots, 24, "Thủy Hử", 4, WalletGo, 3);
            G(CateSlots, 25, "Cá Mập", 4, WalletGo, 3);
            G(CateSlots, 30, "Slot Web", 4, 3, 3);
            G(CateSport, 1, "Thể Thao", 4, 4, 4);
            G(CateCockFight, 1, "Đá Gà", 4, 5, 4);
        }

        public static readonly (int Id, string Name)[] Tabs =
        {
            (0, "HOT"), (2, "GAME BÀI"), (7, "MINI GAME"), (3, "SLOT"), (4, "THỂ THAO"),
        };

        public Account AddAccount(string name, string password, long coin)
        {
            var a = new Account
            {
                Id = nextAccountId++,
                UserName = name,
                Password = password,
                DisplayName = name,
                Coin = coin,
                GameToken = "gt" + Guid.NewGuid().ToString("N"),
            };
            a.AvatarUrl = Settings.BaseUrl + "avatars/user/" + a.Id + ".png";
            foreach (var w in WalletTypes.Keys)
                if (w != WalletGo)
                    a.Wallets[w] = 0;
            Accounts.Add(a);
            SendMail(a, "Hệ thống", "Chào mừng", "Chào mừng " + name + " đến với trò chơi!");
            return a;
        }

        public Account FindByName(string name) =>
            string.IsNullOrEmpty(name) ? null : Accounts.FirstOrDefault(a => a.UserName.Equals(name.Trim(), StringComparison.OrdinalIgnoreCase));

        public Account FindById(string id) => int.TryParse(id, out int n) ? Accounts.FirstOrDefault(a => a.Id == n) : null;

        /// <summary>A new sign-in replaces the account's previous session token.</summary>
        public string NewSession(Account a)
        {
            a.Token = Guid.NewGuid().ToString("N");
            a.SessionId = Util.Digits(12);
            Tokens[a.Token] = a;
            return a.Token;
        }

        public void SendMail(Account a, string sender, string subject, string body)
        {
            a.Mails.Insert(0, new Mail { Id = nextMailId++, Sender = sender, Subject = subject, Body = body, Time = Util.NowMs() });
        }

        /// <summary>Issues a 6-digit OTP for (user, type), prints it for a tester, and keeps it.</summary>
        public string IssueOtp(Account a, string type)
        {
            string code = Util.Digits(6);
            a.Otps[type] = code;
            Console.WriteLine("OTP " + a.UserName + " " + type + " " + code);
            return code;
        }

        /// <summary>Single use: a matching OTP of one of the types is consumed.</summary>
        public bool CheckOtp(Account a, string code, params string[] types)
        {
            if (string.IsNullOrEmpty(code))
                return false;
            foreach (var t in types.Length == 0 ? a.Otps.Keys.ToArray() : types)
            {
                if (a.Otps.TryGetValue(t, out var c) && c == code.Trim())
                {
                    a.Otps.Remove(t);
                    return true;
                }
            }
            return false;
        }

        /// <summary>Changes the GO balance and writes a game-history row "game:round".</summary>
        public void GameMoney(Account a, string game, string round, long change)
        {
            a.Coin += change;
            if (change < 0)
                a.VipPoint += -change / 100;
            a.History("HistoryGame").Insert(0, new Dictionary<string, object>
            {
                { "TransactionNote", game + ":" + round },
                { "CreatedDate", Util.JsonDate(Util.NowMs()) },
                { "TransactionExchangeAmount", change },
                { "TransactionNewAmount", a.Coin.ToString() },
            });
        }

        /// <summary>A mini-game history row (kind "mini<gameId>"), also read by the daily ranks.</summary>
        public void MiniHistory(Account a, int gameId, string round, string result, long bet, long winlose)
        {
            a.History("mini" + gameId).Insert(0, new Dictionary<string, object>
            {
                { "GameStartedTime", Util.JsonDate(Util.NowMs()) },
                { "ResultText", result },
                { "WinloseAmount", winlose },
                { "BetAmount", bet },
                { "MiniGameBettingId", round },
                { "GameId", gameId.ToString() },
                { "Day", DateTime.Now.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) },
            });
        }

        public long Jackpot(int gameType, int bet) => Jackpots.TryGetValue((gameType, bet), out long v) ? v : 0;

        public void FeedJackpot(int gameType, int bet, long stake)
        {
            if (Jackpots.ContainsKey((gameType, bet)))
                Jackpots[(gameType, bet)] += Math.Max(1, stake / 100);
        }

        /// <summary>Pays the pool to the user, resets it to its seed and records the win.</summary>
        public long WinJackpot(Account a, int gameType, int bet, string gameName)
        {
            long amount = Jackpot(gameType, bet);
            Jackpots[(gameType, bet)] = bet * 5000L;
            JackpotWins.Insert(0, (gameType, gameName, a.UserName, DateTime.Now, amount, bet));
            return amount;
        }
    }
}

namespace Server
{
    /// <summary>The account store as the SmartFox-style server sees it (login check and balances).</summary>
    public class SfsAccounts : Server.Sfs.ISfsAccounts
    {
        readonly State st;

        public SfsAccounts(State state)
        {
            st = state;
        }

        public bool CheckSession(string uid, string sessionId, out Server.Sfs.SfsAccount account)
        {
            lock (st.Sync)
            {
                var a = st.FindById(uid);
                account = null;
                if (a == null || a.Token == null || string.IsNullOrEmpty(sessionId) || a.SessionId != sessionId)
                    return false;
                account = new Server.Sfs.SfsAccount
                {
                    Uid = a.Id.ToString(),
                    UserName = a.UserName,
                    DisplayName = a.DisplayName,
                    Avatar = a.AvatarUrl,
                    VipPoint = a.VipPoint,
                    VipIndex = a.VipIndex,
                };
                return true;
            }
        }

        public double GetMoney(string uid)
        {
            lock (st.Sync)
                return st.FindById(uid)?.Coin ?? 0;
        }

        public bool AddMoney(string uid, double delta)
        {
            lock (st.Sync)
            {
                var a = st.FindById(uid);
                long d = (long)Math.Round(delta);
                if (a == null || a.Coin + d < 0)
                    return false;
                a.Coin += d;
                if (d < 0)
                    a.VipPoint += -d / 100;
                return true;
            }
        }
    }
}
