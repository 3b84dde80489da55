// Stands in for the SmartFoxServer 2X game server: the Sam (10 cards) and Tien Len (13 cards) room
// extension; both play the same shedding flow. Card ids 0..51: rank id / 4 (0 = 3 ... 11 = A, 12 = 2).
// A play is a single, pair, triple, four of a kind, a straight of 3+ (2 only at the bottom: A-2-3,
// 2-3-4) or 3/4 consecutive pairs; it must match the table's kind and size with a higher top rank
// (four of a kind also beats a single 2). Who passes sits out until the round ends; when all others
// passed, the last player leads a new round. The first to empty his hand wins; every other player
// pays roomBet x cards left. Sam: a declared Sam (báo sâm) that wins takes 20 x roomBet from each
// player; one that fails pays 20 x roomBet per other player to the winner. Bots play the smallest
// single or pair that beats the table (the smallest single when leading), else pass.
// Sam white win (tới trắng, the first seat dealt one): four 2s (type 1) or a 10-card straight without
// a 2 (type 2) ends the hand 1 s after the deal with whiteWin; the winner takes 20 x roomBet from each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Server.Sfs.Data;

namespace Server.Sfs
{
    public class SfsSamGame : SfsCardTable
    {
        private readonly bool tienLen;
        private readonly Dictionary<string, List<int>> hands = new Dictionary<string, List<int>>();
        private readonly HashSet<string> passed = new HashSet<string>();
        private List<SfsUser> players = new List<SfsUser>();
        private readonly List<SfsUser> gone = new List<SfsUser>();
        private SfsUser turn;
        private SfsUser lastPlayer;
        private List<int> table = new List<int>();
        private string lastWinner;
        private SfsUser samDeclarer;
        private bool anyDiscard;

        public SfsSamGame(bool tienLen)
        {
            this.tienLen = tienLen;
        }

        protected override int CardCount(SfsUser user)
        {
            List<int> hand;
            return Playing && hands.TryGetValue(user.Name, out hand) ? hand.Count : 0;
        }

        protected override void StartHand(SfsRoom room, List<SfsUser> seated, string van)
        {
            players = seated;
            gone.Clear();
            hands.Clear();
            passed.Clear();
            table = new List<int>();
            samDeclarer = null;
            anyDiscard = false;
            int[] deck = Deck();
            int size = tienLen ? 13 : 10;
            for (int i = 0; i < players.Count; i++)
            {
                hands[players[i].Name] = deck.Skip(i * size).Take(size).OrderBy(c => c).ToList();
            }
            SfsUser leader = players.Find(p => p.Name == lastWinner) ?? players.OrderBy(p => hands[p.Name][0]).First();
            foreach (SfsUser user in room.Users)
            {
                List<int> hand;
                SFSObject deal = Command("dealCard");
                deal.PutIntArray("cards", hands.TryGetValue(user.Name, out hand) ? hand.ToArray() : new int[0]);
                deal.PutBool("isFirst", user == leader);
                deal.PutUtfString("vanId", van);
                SfsServer.SendExtension(user, deal, room);
            }
            SfsUser white = tienLen ? null : players.Find(p => WhiteWinType(hands[p.Name]) > 0);
            if (white != null)
            {
                Schedule(1, () => WhiteWin(room, white));
                return;
            }
            Schedule(tienLen ? 1.5 : 4, () => Turn(room, leader));
        }

        protected override void LeaveHand(SfsRoom room, SfsUser user)
        {
            if (!players.Contains(user))
            {
                return;
            }
            gone.Add(user);
            passed.Add(user.Name);
            List<SfsUser> left = players.FindAll(p => !gone.Contains(p));
            if (left.Count < 2)
            {
                GameOver(room, left.Count == 1 ? left[0] : null);
            }
            else if (turn == user)
            {
                Advance(room);
            }
        }

        public override void OnRequest(SfsRoom room, SfsUser user, string cmd, ISFSObject data)
        {
            switch (cmd)
            {
                case "discard":
                    Discard(room, user, (data.GetIntArray("cardValues") ?? new int[0]).ToList());
                    break;
                case "nextTurn":
                    Pass(room, user);
                    break;
                case "sam":
                    if (tienLen || !Playing || anyDiscard || !players.Contains(user) || samDeclarer != null)
                    {
                        Refuse(room, user, cmd, "Không thể báo sâm lúc này!");
                        return;
                    }
                    int isSam = data.GetInt("isSam");
                    SFSObject sam = Command("sam");
                    sam.PutUtfString("userName", user.Name);
                    sam.PutInt("isSam", isSam);
                    SfsServer.SendExtensionToRoom(room, sam);
                    if (isSam == 1)
                    {
                        samDeclarer = user;
                        Turn(room, user);
                    }
                    break;
                default:
                    base.OnRequest(room, user, cmd, data);
                    break;
            }
        }

        private void Turn(SfsRoom room, SfsUser user)
        {
            turn = user;
            SFSObject current = Command("updateCurrentTurn");
            current.PutUtfString("currentTurn", user.Name);
            SfsServer.SendExtensionToRoom(room, current);
            // A human's client plays or passes by itself after 16 s; the server steps in at 20 s (the
            // server's settings give both turn lengths).
            Schedule(SfsBots.IsBot(user) ? SfsServer.Settings.card_bot_turn_seconds : SfsServer.Settings.card_turn_seconds, () => AutoMove(room, user));
        }

        private void AutoMove(SfsRoom room, SfsUser user)
        {
            if (!Playing || turn != user)
            {
                return;
            }
            List<int> play = table.Count == 0 || SfsBots.IsBot(user) ? Beating(hands[user.Name], table, SfsBots.IsBot(user)) : null;
            if (play != null)
            {
                Discard(room, user, play);
            }
            else
            {
                Pass(room, user);
            }
        }

        /// <summary>
        /// The smallest single (or pair, for a bot) from the hand that beats the table; leading, the
        /// smallest card. Null when there is none.
        /// </summary>
        private static List<int> Beating(List<int> hand, List<int> onTable, bool pairs)
        {
            if (onTable.Count == 0)
            {
                return new List<int> { hand.Min() };
            }
            int top = TopRank(onTable);
            if (onTable.Count == 1)
            {
                int card = hand.Where(c => c / 4 > top).DefaultIfEmpty(-1).Min();
                return card < 0 ? null : new List<int> { card };
            }
            if (onTable.Count == 2 && pairs && Kind(onTable) == 2)
            {
                IGrouping<int, int> pair = hand.GroupBy(c => c / 4).Where(g => g.Key > top && g.Count() >= 2).OrderBy(g => g.Key).FirstOrDefault();
                return pair == null ? null : pair.Take(2).ToList();
            }
            return null;
        }

        private void Discard(SfsRoom room, SfsUser user, List<int> cards)
        {
            List<int> hand;
            if (!Playing || turn != user || !hands.TryGetValue(user.Name, out hand) || cards.Count == 0
                || cards.Distinct().Count() != cards.Count || cards.Any(c => !hand.Contains(c)) || !Beats(cards, table))
            {
                Refuse(room, user, "discard", "Bài đánh không hợp lệ!");
                return;
            }
            hand.RemoveAll(cards.Contains);
            table = cards;
            lastPlayer = user;
            anyDiscard = true;
            SFSObject discard = Command("discard");
            discard.PutUtfString("userIDDiscard", user.Name);
            discard.PutUtfString("displayNameDiscard", DisplayName(user));
            discard.PutIntArray("cardValues", cards.ToArray());
            SfsServer.SendExtensionToRoom(room, discard);
            if (hand.Count == 0)
            {
                GameOver(room, user);
            }
            else
            {
                Advance(room);
            }
        }

        private void Pass(SfsRoom room, SfsUser user)
        {
            if (!Playing || turn != user)
            {
                Refuse(room, user, "nextTurn", "Chưa đến lượt của bạn!");
                return;
            }
            if (table.Count == 0)
            {
                Discard(room, user, Beating(hands[user.Name], table, false));
                return;
            }
            passed.Add(user.Name);
            SFSObject next = Command("nextTurn");
            next.PutUtfString("userName", user.Name);
            SfsServer.SendExtensionToRoom(room, next);
            Advance(room);
        }

        /// <summary>
        /// The next player who has not passed; when that is the last one who played, a new round.
        /// </summary>
        private void Advance(SfsRoom room)
        {
            int at = players.IndexOf(turn);
            for (int step = 1; step <= players.Count; step++)
            {
                SfsUser next = players[(at + step) % players.Count];
                if (next == lastPlayer || (step == players.Count && lastPlayer == null))
                {
                    break;
                }
                if (!passed.Contains(next.Name))
                {
                    Turn(room, next);
                    return;
                }
            }
            SfsUser leader = lastPlayer != null && !gone.Contains(lastPlayer) ? lastPlayer : players.Find(p => !gone.Contains(p));
            passed.Clear();
            gone.ForEach(g => passed.Add(g.Name));
            table = new List<int>();
            lastPlayer = null;
            SFSObject end = Command("endRound");
            end.PutUtfString("userName", leader.Name);
            SfsServer.SendExtensionToRoom(room, end);
            Turn(room, leader);
        }

        private void GameOver(SfsRoom room, SfsUser winner)
        {
            long bet = RoomBet(room);
            Dictionary<SfsUser, long> change = players.ToDictionary(p => p, p => 0L);
            if (winner != null)
            {
                foreach (SfsUser loser in players.FindAll(p => p != winner))
                {
                    long owed = samDeclarer == null ? bet * hands[loser.Name].Count
                        : samDeclarer == winner ? bet * 20
                        : loser == samDeclarer ? bet * 20 * (players.Count - 1) : 0;
                    long taken = SfsBots.Take(loser, owed);
                    SfsBots.Give(winner, taken);
                    change[loser] -= taken;
                    change[winner] += taken;
                }
            }
            SFSObject over = Command("gameOver");
            over.PutUtfStringArray("winners", winner != null ? new[] { winner.Name } : new string[0]);
            over.PutUtfString("winner", winner != null ? winner.Name : "");
            over.PutSFSArray("playerList", PlayerList(winner, change, "Thắng"));
            SfsServer.SendExtensionToRoom(room, over);
            lastWinner = winner != null ? winner.Name : null;
            turn = null;
            EndHand(room, 5);
            RefreshBalances(room, players);
        }

        private void WhiteWin(SfsRoom room, SfsUser winner)
        {
            if (!Playing)
            {
                return;
            }
            int type = WhiteWinType(hands[winner.Name]);
            Dictionary<SfsUser, long> change = players.ToDictionary(p => p, p => 0L);
            foreach (SfsUser loser in players.FindAll(p => p != winner))
            {
                long taken = SfsBots.Take(loser, RoomBet(room) * 20);
                SfsBots.Give(winner, taken);
                change[loser] -= taken;
                change[winner] += taken;
            }
            SFSObject white = Command("whiteWin");
            white.PutUtfString("winner", winner.Name);
            white.PutInt("whiteWinType", type);
            white.PutIntArray("cards", hands[winner.Name].ToArray());
            white.PutSFSArray("playerList", PlayerList(winner, change, "Tới trắng"));
            SfsServer.SendExtensionToRoom(room, white);
            lastWinner = winner.Name;
            EndHand(room, 5);
            RefreshBalances(room, players);
        }

        private SFSArray PlayerList(SfsUser winner, Dictionary<SfsUser, long> change, string won)
        {
            List<SfsUser> order = players.OrderBy(p => p == winner ? -1 : hands[p.Name].Count).ToList();
            SFSArray list = new SFSArray();
            foreach (SfsUser player in order)
            {
                int left = hands[player.Name].Count;
                SFSObject entry = new SFSObject();
                entry.PutUtfString("userName", player.Name);
                entry.PutUtfString("displayName", DisplayName(player));
                entry.PutUtfString("description", player == winner ? won : gone.Contains(player) ? "Bỏ cuộc" : "Thua, còn " + left + " lá");
                entry.PutUtfString("money", change[player].ToString(CultureInfo.InvariantCulture));
                entry.PutUtfString("moneyInHand", SfsBots.Money(player).ToString(CultureInfo.InvariantCulture));
                entry.PutIntArray("cards", hands[player.Name].ToArray());
                entry.PutUtfString("resultPosition", (order.IndexOf(player) + 1).ToString(CultureInfo.InvariantCulture));
                list.AddSFSObject(entry);
            }
            return list;
        }

        /// <summary>
        /// A Sam white win of 10 cards: 1 four 2s, 2 ten consecutive ranks without a 2; 0 none.
        /// </summary>
        public static int WhiteWinType(List<int> hand)
        {
            List<int> ranks = hand.Select(c => c / 4).Distinct().OrderBy(r => r).ToList();
            if (hand.Count(c => c / 4 == 12) == 4)
            {
                return 1;
            }
            return ranks.Count == 10 && ranks[9] < 12 && ranks[9] - ranks[0] == 9 ? 2 : 0;
        }

        /// <summary>
        /// Whether cards are a play that leads (empty table) or beats the table.
        /// </summary>
        public static bool Beats(List<int> cards, List<int> onTable)
        {
            int kind = Kind(cards);
            if (kind == 0)
            {
                return false;
            }
            if (onTable.Count == 0)
            {
                return true;
            }
            if (kind == Kind(onTable) && cards.Count == onTable.Count)
            {
                return TopRank(cards) > TopRank(onTable);
            }
            return kind == 4 && onTable.Count == 1 && onTable[0] / 4 == 12;
        }

        /// <summary>
        /// 0 none, 1 single, 2 pair, 3 triple, 4 four of a kind, 5 three pairs, 6 four pairs,
        /// 7 straight (the client's TypeCards values).
        /// </summary>
        public static int Kind(List<int> cards)
        {
            List<int> ranks = cards.Select(c => c / 4).OrderBy(r => r).ToList();
            if (ranks.Count == 0)
            {
                return 0;
            }
            if (ranks.All(r => r == ranks[0]))
            {
                return ranks.Count <= 4 ? ranks.Count : 0;
            }
            if (ranks.Count >= 3 && Straight(ranks) != null)
            {
                return 7;
            }
            if ((ranks.Count == 6 || ranks.Count == 8) && ranks[ranks.Count - 1] < 12)
            {
                for (int i = 0; i < ranks.Count; i += 2)
                {
                    if (ranks[i] != ranks[i + 1] || (i > 0 && ranks[i] != ranks[i - 2] + 1))
                    {
                        return 0;
                    }
                }
                return ranks.Count == 6 ? 5 : 6;
            }
            return 0;
        }

        private static List<int> Straight(List<int> ranks)
        {
            foreach (List<int> low in new[]
            {
                ranks.OrderBy(r => r).ToList(),
                ranks.Select(r => r == 12 ? -1 : r).OrderBy(r => r).ToList(),
                ranks.Select(r => r == 12 ? -1 : r == 11 ? -2 : r).OrderBy(r => r).ToList()
            })
            {
                bool consecutive = true;
                for (int i = 1; i < low.Count; i++)
                {
                    consecutive &= low[i] == low[i - 1] + 1;
                }
                if (consecutive && low[low.Count - 1] < 12)
                {
                    return low;
                }
            }
            return null;
        }

        private static int TopRank(List<int> cards)
        {
            List<int> ranks = cards.Select(c => c / 4).ToList();
            return Kind(cards) == 7 ? Straight(ranks).Max() : ranks.Max();
        }
    }
}
