// Stands in for the SmartFoxServer 2X game server: the slot room extension (20-line type 1 and
// 25-line type 2, told apart by the zone prefix), with the server's own simple rules: 3 rows x 5
// reels of random symbols 1..7; a selected line pays when its first 3, 4 or 5 reels (left to right)
// show one symbol: 2x, 5x, 20x the bet per line. Cells are numbered row * 5 + reel (0-based).
// Bonus: a 7 on reels 1, 3 and 5 gives digging turns (the 7s on those reels minus 2); type 1 also
// gives 5 free spins for a 6 on reels 2, 3 and 4, played by the server right away at the same bet.
// A dig (type 1) picks 3 values: -1 a key (multiplier + 1, from 1), 0..4 a prize, 5..8 a chest,
// each prize paying value x multiplier x bet per line; (type 2) 1..3 bags of 2..3 pieces worth
// 1..4 x bet per line each. Type 1 lists the bonus symbols as a pay line of the spin (its client
// plays the bonus only after a win shown). Jackpot per bet level: 1% of every stake feeds the pot of its level
// (seed 5000 x the bet), won by five 5s on a selected line. Big wins (10 x the stake or more) and
// jackpots go to the win list of the zone. A test spin ("sprin" with "sudo") is a spin whose draw
// is forced: sudo 1 the digging bonus (one dig), 2 the free spins (type 1), 3 the jackpot on the first
// line; its other cells show symbols 1..4 only. The settings' stack_next_dig, when set, is the next
// dig's draw.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Server.Sfs.Data;

namespace Server.Sfs
{
    public class SfsSlotGame : SfsGenericGame
    {
        /// <summary>
        /// The row (0 top, 1 middle, 2 bottom) of each reel, for lines 1..25.
        /// </summary>
        private static readonly int[][] Lines =
        {
            new[] { 1, 1, 1, 1, 1 }, new[] { 0, 0, 0, 0, 0 }, new[] { 2, 2, 2, 2, 2 }, new[] { 0, 1, 2, 1, 0 },
            new[] { 2, 1, 0, 1, 2 }, new[] { 0, 0, 1, 2, 2 }, new[] { 2, 2, 1, 0, 0 }, new[] { 1, 0, 0, 0, 1 },
            new[] { 1, 2, 2, 2, 1 }, new[] { 0, 1, 1, 1, 0 }, new[] { 2, 1, 1, 1, 2 }, new[] { 1, 0, 1, 2, 1 },
            new[] { 1, 2, 1, 0, 1 }, new[] { 0, 1, 0, 1, 0 }, new[] { 2, 1, 2, 1, 2 }, new[] { 1, 1, 0, 1, 1 },
            new[] { 1, 1, 2, 1, 1 }, new[] { 0, 0, 2, 0, 0 }, new[] { 2, 2, 0, 2, 2 }, new[] { 0, 2, 0, 2, 0 },
            new[] { 2, 0, 2, 0, 2 }, new[] { 1, 0, 2, 0, 1 }, new[] { 1, 2, 0, 2, 1 }, new[] { 0, 2, 2, 2, 0 },
            new[] { 2, 0, 0, 0, 2 }
        };

        private const int Symbols = 7;
        private const int JackpotSeed = 5000;
        private static readonly Random random = new Random();
        private static readonly Dictionary<string, int> GameIds = new Dictionary<string, int>
        {
            { "slotvolam_", 20 }, { "slothoaqua_", 21 }, { "slotstarwar_", 22 }, { "slotchuanhan_", 23 }, { "slotthuyhu_", 24 }, { "slotcamap_", 25 }
        };
        private static readonly Dictionary<string, List<string>> winLists = new Dictionary<string, List<string>>();

        /// <summary>
        /// Hook for the web side's slot history and jackpot list: (uid, game id, total stake, bet per
        /// line, money won, jackpot won) after every spin and dig. Called under SfsServer.Sync.
        /// </summary>
        public static Action<string, int, long, long, long, long> Played;

        private class Player
        {
            public int Free;
            public int Digs;
            public int Bet;
            public int[] Lines;
        }

        private readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
        private long[] pots;
        private string[] bets = new string[0];

        private static bool IsType2(SfsRoom room)
        {
            return GameId(room) == 23 || GameId(room) == 24;
        }

        private static int GameId(SfsRoom room)
        {
            foreach (KeyValuePair<string, int> pair in GameIds)
            {
                if (room.Zone.Name.StartsWith(pair.Key, StringComparison.Ordinal))
                {
                    return pair.Value;
                }
            }
            return 0;
        }

        private Player State(SfsUser user)
        {
            Player player;
            if (!players.TryGetValue(user.Name, out player))
            {
                player = players[user.Name] = new Player();
            }
            return player;
        }

        public override void OnJoin(SfsRoom room, SfsUser user)
        {
            if (pots == null)
            {
                ISFSObject details = room.GetObjectVariable("roomDetails");
                bets = (details != null ? details.GetUtfStringArray("listBet") : null) ?? new string[0];
                pots = Array.ConvertAll(bets, b => long.Parse(b, CultureInfo.InvariantCulture) * JackpotSeed);
            }
            Player player = State(user);
            SFSObject state = new SFSObject();
            state.PutUtfString("freeTurn", player.Free.ToString(CultureInfo.InvariantCulture));
            state.PutUtfString("diggTurn", player.Digs.ToString(CultureInfo.InvariantCulture));
            state.PutUtfString("gameState", player.Digs > 0 ? "digging" : "spinning");
            // No lastBet before the first spin (the background runner reads it without a null check).
            if (player.Lines != null)
            {
                SFSObject lastBet = new SFSObject();
                lastBet.PutUtfString("money", player.Bet.ToString(CultureInfo.InvariantCulture));
                lastBet.PutIntArray("line", player.Lines);
                state.PutSFSObject("lastBet", lastBet);
            }
            SFSObject enter = new SFSObject();
            enter.PutUtfString("command", "userDidEnter");
            enter.PutUtfStringArray("jackPot", Array.ConvertAll(pots, p => p.ToString(CultureInfo.InvariantCulture)));
            enter.PutSFSObject("userInfo", state);
            SfsServer.SendExtension(user, enter, room);
        }

        public override void OnRequest(SfsRoom room, SfsUser user, string cmd, ISFSObject data)
        {
            switch (cmd)
            {
                case "sprin":
                    Spin(room, user, data.GetInt("money"), data.GetIntArray("line") ?? new int[0], data.ContainsKey("sudo") ? data.GetInt("sudo") : 0);
                    break;
                case "digging":
                case "diggingMulti":
                    Dig(room, user, cmd == "diggingMulti");
                    break;
                case "getInfoWinList":
                    List<string> wins;
                    SFSObject list = new SFSObject();
                    list.PutUtfString("command", "getInfoWinList");
                    list.PutUtfStringArray("infoWinList", winLists.TryGetValue(room.Zone.Name, out wins) ? wins.ToArray() : new string[0]);
                    SfsServer.SendExtension(user, list, room);
                    break;
                default:
                    base.OnRequest(room, user, cmd, data);
                    break;
            }
        }

        private static void Send(SfsRoom room, SfsUser user, string command, string key, string value)
        {
            SFSObject data = new SFSObject();
            data.PutUtfString("command", command);
            data.PutUtfString(key, value);
            SfsServer.SendExtension(user, data, room);
        }

        private void Spin(SfsRoom room, SfsUser user, int betPerLine, int[] lines, int sudo)
        {
            Player player = State(user);
            long total = (long)betPerLine * lines.Length;
            int level = Array.IndexOf(bets, betPerLine.ToString(CultureInfo.InvariantCulture));
            string refusal = player.Digs > 0 ? "Bạn cần đào vàng xong trước!"
                : betPerLine <= 0 || lines.Length == 0 || lines.Any(l => l < 1 || l > (IsType2(room) ? 25 : 20)) || (bets.Length > 0 && level < 0) ? "Cược không hợp lệ!"
                : !SfsServer.Accounts.AddMoney(user.Name, -total) ? "Bạn không đủ tiền để quay!"
                : null;
            if (refusal != null)
            {
                SFSObject refused = new SFSObject();
                refused.PutUtfString("command", "gameOver");
                refused.PutBool("success", false);
                refused.PutUtfString("description", refusal);
                SfsServer.SendExtension(user, refused, room);
                return;
            }
            player.Bet = betPerLine;
            player.Lines = lines;
            Roll(room, user, level, total, sudo);
            Continue(room, user);
        }

        /// <summary>
        /// After a spin or dig: wait for the digs, else play the free spins, else back to spinning.
        /// </summary>
        private void Continue(SfsRoom room, SfsUser user)
        {
            Player player = State(user);
            while (player.Digs == 0 && player.Free > 0)
            {
                player.Free--;
                Send(room, user, "freeTurn", "gameState", "freeTurn");
                Roll(room, user, Array.IndexOf(bets, player.Bet.ToString(CultureInfo.InvariantCulture)), 0, 0);
            }
            Send(room, user, player.Digs > 0 ? "digging" : "sprin", "gameState", player.Digs > 0 ? "digging" : "spinning");
            SfsServer.RefreshUserInfo(user);
        }

        /// <summary>
        /// One spin at the player's bet: draws, scores and pays it, sends gameOver (after jackPot when
        /// won). total is the stake taken (0 for a free spin); sudo forces a draw (see the top).
        /// </summary>
        private void Roll(SfsRoom room, SfsUser user, int level, long total, int sudo)
        {
            Player player = State(user);
            bool type2 = IsType2(room);
            int[] cells = new int[15];
            for (int i = 0; i < cells.Length; i++)
            {
                cells[i] = random.Next(1, sudo > 0 ? 5 : Symbols + 1);
            }
            for (int reel = 0; reel < 5; reel++)
            {
                if (sudo == 1 && reel % 2 == 0 || sudo == 2 && reel % 4 != 0)
                {
                    cells[5 + reel] = sudo == 1 ? 7 : 6;
                }
                else if (sudo == 3)
                {
                    cells[Lines[player.Lines[0] - 1][reel] * 5 + reel] = 5;
                }
            }
            long win = 0;
            bool jackpot = false;
            List<int> special = new List<int>();
            StringBuilder payLines = new StringBuilder();
            foreach (int line in player.Lines)
            {
                int[] rows = Lines[line - 1];
                int first = cells[rows[0] * 5];
                int run = 1;
                while (run < 5 && cells[rows[run] * 5 + run] == first)
                {
                    run++;
                }
                if (run < 3)
                {
                    continue;
                }
                win += (long)player.Bet * (run == 3 ? 2 : run == 4 ? 5 : 20);
                List<string> matched = new List<string>();
                for (int reel = 0; reel < run; reel++)
                {
                    matched.Add((rows[reel] * 5 + reel).ToString(CultureInfo.InvariantCulture));
                    if (run == 5)
                    {
                        special.Add(rows[reel] * 5 + reel);
                    }
                }
                jackpot |= run == 5 && first == 5;
                payLines.Append(payLines.Length > 0 ? "," : "").Append("{\"line\":").Append(line).Append(",\"matched\":[").Append(string.Join(",", matched)).Append("]}");
            }
            int[] sevens = Enumerable.Range(0, 15).Where(c => cells[c] == 7 && c % 5 % 2 == 0).ToArray();
            int digs = new[] { 0, 2, 4 }.All(r => sevens.Any(c => c % 5 == r)) ? Math.Max(1, sevens.Length - 2) : 0;
            int free = !type2 && new[] { 1, 2, 3 }.All(r => Enumerable.Range(0, 3).Any(row => cells[row * 5 + r] == 6)) ? 5 : 0;
            // Type 1 plays its bonus only after a win shown (a pay line), so the bonus symbols count
            // on the selected line that crosses most of them.
            int[] bonus = Enumerable.Range(0, 15).Where(c => digs > 0 && cells[c] == 7 && c % 5 % 2 == 0 || free > 0 && cells[c] == 6 && c % 5 % 4 != 0).ToArray();
            if (!type2 && bonus.Length > 0)
            {
                int line = player.Lines.OrderByDescending(l => bonus.Count(c => Lines[l - 1][c % 5] == c / 5)).First();
                payLines.Append(payLines.Length > 0 ? "," : "").Append("{\"line\":").Append(line).Append(",\"matched\":[").Append(string.Join(",", bonus)).Append("]}");
            }
            long jackpotWon = 0;
            if (level >= 0 && pots != null)
            {
                pots[level] += total / 100;
                if (jackpot)
                {
                    jackpotWon = pots[level];
                    pots[level] = (long)player.Bet * JackpotSeed;
                    Send(room, user, "jackPot", "moneyAdd", jackpotWon.ToString(CultureInfo.InvariantCulture));
                }
                SFSObject info = new SFSObject();
                info.PutUtfStringArray("jackPot", Array.ConvertAll(pots, p => p.ToString(CultureInfo.InvariantCulture)));
                SfsServer.SetRoomVariable(room, "gameInfo", info);
            }
            if (win + jackpotWon > 0)
            {
                SfsServer.Accounts.AddMoney(user.Name, win + jackpotWon);
            }
            player.Digs += digs;
            player.Free += free;
            long stake = (long)player.Bet * player.Lines.Length;
            if (win >= stake * 10 || jackpotWon > 0)
            {
                AddWin(room, user, win + jackpotWon, player.Bet);
            }
            if (Played != null)
            {
                Played(user.Name, GameId(room), total, player.Bet, win, jackpotWon);
            }
            string coins = SfsServer.Accounts.GetMoney(user.Name).ToString("0.##", CultureInfo.InvariantCulture);
            // One JSON for both result classes of the client (unknown fields are ignored there). Type 2
            // plays its bonus only after a win shown, so its bonus cells count on the special line.
            string result = "{\"coins\":" + coins + ",\"winCoins\":" + win + ",\"jackpot\":" + jackpotWon + ",\"freeSpins\":" + free + ",\"digging\":" + digs + ","
                + "\"isWinSpecial\":" + (type2 ? special.Count > 2 : win >= stake * 20).ToString().ToLowerInvariant() + ",\"isWinJackPot\":" + (jackpotWon > 0).ToString().ToLowerInvariant()
                + ",\"isFreeTurn\":" + (total == 0).ToString().ToLowerInvariant() + ",\"slots\":[" + string.Join(",", cells) + "],"
                + "\"payLines\":[" + payLines + "],\"matchDigging\":[" + (digs > 0 ? string.Join(",", sevens) : "") + "],\"specialLine\":{\"matched\":[" + string.Join(",", special.Concat(type2 && digs > 0 ? sevens : new int[0]).Distinct()) + "]}}";
            Send(room, user, "gameOver", "result", result);
        }

        /// <summary>
        /// digging: one dig; diggingMulti: every dig left. Pays the finds, then continues the play.
        /// </summary>
        private void Dig(SfsRoom room, SfsUser user, bool all)
        {
            Player player = State(user);
            if (player.Digs <= 0)
            {
                SFSObject refused = new SFSObject();
                refused.PutUtfString("command", "diggingOver");
                refused.PutBool("success", false);
                refused.PutUtfString("description", "Bạn không còn lượt đào vàng!");
                SfsServer.SendExtension(user, refused, room);
                return;
            }
            List<string> results = new List<string>();
            long won = 0;
            bool type2 = IsType2(room);
            for (int n = all && !type2 ? player.Digs : 1; n > 0; n--)
            {
                player.Digs--;
                long money = 0;
                int[] stack = SfsServer.Settings.stack_next_dig;
                SfsServer.Settings.stack_next_dig = null;
                if (type2)
                {
                    int picks = stack != null ? stack.Length : random.Next(1, 4);
                    List<string> bags = new List<string>();
                    for (int i = 0; i < picks; i++)
                    {
                        int[] weight = Enumerable.Range(0, stack != null ? stack[i] : random.Next(2, 4)).Select(_ => random.Next(1, 4)).ToArray();
                        int[] values = weight.Select(_ => random.Next(1, 5)).ToArray();
                        money += values.Sum();
                        bags.Add("{\"weight\":[" + string.Join(",", weight) + "],\"money\":[" + string.Join(",", values) + "],\"weightindex\":[" + string.Join(",", weight) + "],\"total\":" + values.Sum() + "}");
                    }
                    results.Add("{\"diggingBean\":{\"pickMeBean\":[" + string.Join(",", bags) + "],\"total\":" + money + ",\"pickme\":" + picks + "},\"money\":" + money * player.Bet + ",\"bet\":" + player.Bet + "}");
                }
                else
                {
                    int[] pick = stack ?? Enumerable.Range(0, 3).Select(_ => random.Next(-1, 9)).ToArray();
                    int multiplier = 1;
                    foreach (int value in pick)
                    {
                        if (value < 0)
                        {
                            multiplier++;
                        }
                        else
                        {
                            money += value * multiplier;
                        }
                    }
                    results.Add("{\"pick\":[" + string.Join(",", pick) + "],\"money\":" + money * player.Bet + "}");
                }
                won += money * player.Bet;
            }
            if (won > 0)
            {
                SfsServer.Accounts.AddMoney(user.Name, won);
            }
            if (Played != null)
            {
                Played(user.Name, GameId(room), 0, player.Bet, won, 0);
            }
            SFSObject over = new SFSObject();
            over.PutUtfString("command", "diggingOver");
            if (type2)
            {
                over.PutUtfString("result", results[0]);
            }
            else
            {
                over.PutUtfStringArray("result", results.ToArray());
            }
            // The client reads the balance when diggingOver arrives: the new one goes first.
            SfsServer.RefreshUserInfo(user);
            SfsServer.SendExtension(user, over, room);
            Continue(room, user);
        }

        private static void AddWin(SfsRoom room, SfsUser user, long money, int bet)
        {
            List<string> wins;
            if (!winLists.TryGetValue(room.Zone.Name, out wins))
            {
                wins = winLists[room.Zone.Name] = new List<string>();
            }
            string name = user.Account != null && !string.IsNullOrEmpty(user.Account.DisplayName) ? user.Account.DisplayName : user.Name;
            wins.Add("TK " + name + " thắng " + money + " mức cược " + bet + " lúc " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            if (wins.Count > 30)
            {
                wins.RemoveAt(0);
            }
        }
    }
}
