// Stands in for the SmartFoxServer 2X game server: the Mau Binh room extension. 13 cards each; a
// player submits them in slot order (sortFinish: cards 0-4 chi 1, 5-9 chi 2, 10-12 chi 3). When all
// have submitted (or 65 s after the deal: the server's settings) every pair of players compares chi by chi: +1 / -1 / 0
// each, a hand with chi 1 < chi 2 or chi 2 < chi 3 is binh lủng and loses all three to a sound one;
// the pair's chi sum x roomBet moves from loser to winner. Ranking (2 lowest, A highest): 9 straight
// flush, 8 four of a kind, 7 full house, 6 flush, 5 straight, 4 three of a kind, 3 two pairs,
// 2 pair, 1 high card (the client's MauBinhConfig ids), then the ranks by count and height. A bot
// puts the best five of its 13 in chi 1, the best five of the rest in chi 2.
// White win (the first seat dealt one): a dragon (13 ranks; 22 one suit, else 21) or six pairs (19)
// is shown with whiteWin 2 s after the deal and settled 3 s later without compares: the winner takes
// the MauBinhConfig chi of his hand (36, 24, 6) x roomBet from each other player.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Server.Sfs.Data;

namespace Server.Sfs
{
    public class SfsMauBinhGame : SfsCardTable
    {
        private readonly Dictionary<string, int[]> hands = new Dictionary<string, int[]>();
        private readonly HashSet<string> submitted = new HashSet<string>();
        private List<SfsUser> players = new List<SfsUser>();
        private SfsUser whiteWinner;
        private int whiteRank;

        protected override int CardCount(SfsUser user)
        {
            return Playing && hands.ContainsKey(user.Name) ? 13 : 0;
        }

        protected override void StartHand(SfsRoom room, List<SfsUser> seated, string van)
        {
            players = seated;
            hands.Clear();
            submitted.Clear();
            int[] deck = Deck();
            for (int i = 0; i < players.Count; i++)
            {
                hands[players[i].Name] = deck.Skip(i * 13).Take(13).ToArray();
            }
            foreach (SfsUser user in room.Users)
            {
                int[] hand;
                SFSObject deal = Command("dealCard");
                deal.PutIntArray("playerCards", hands.TryGetValue(user.Name, out hand) ? hand : new int[0]);
                deal.PutUtfString("vanId", van);
                SfsServer.SendExtension(user, deal, room);
            }
            whiteWinner = players.Find(p => WhiteRank(hands[p.Name]) > 0);
            if (whiteWinner != null)
            {
                whiteRank = WhiteRank(hands[whiteWinner.Name]);
                Schedule(2, () =>
                {
                    if (!Playing)
                    {
                        return;
                    }
                    SFSObject white = Command("whiteWin");
                    white.PutUtfString("userName", whiteWinner.Name);
                    white.PutInt("groupRank", whiteRank);
                    white.PutIntArray("cards", hands[whiteWinner.Name]);
                    SfsServer.SendExtensionToRoom(room, white);
                    Schedule(3, () => GameOver(room));
                });
                return;
            }
            foreach (SfsUser bot in players.FindAll(SfsBots.IsBot))
            {
                hands[bot.Name] = Arrange(hands[bot.Name]);
            }
            Schedule(4, () =>
            {
                foreach (SfsUser bot in players.FindAll(SfsBots.IsBot))
                {
                    Submit(room, bot, true);
                }
                if (!players.All(p => submitted.Contains(p.Name)))
                {
                    Schedule(Math.Max(1, SfsServer.Settings.maubinh_arrange_seconds - 4), () => GameOver(room));
                }
            });
        }

        protected override void LeaveHand(SfsRoom room, SfsUser user)
        {
            submitted.Add(user.Name);
            if (players.Count(p => room.Users.Contains(p)) < 2)
            {
                GameOver(room);
            }
            else if (players.All(p => submitted.Contains(p.Name)))
            {
                Schedule(1, () => GameOver(room));
            }
        }

        public override void OnRequest(SfsRoom room, SfsUser user, string cmd, ISFSObject data)
        {
            if (cmd != "sortFinish")
            {
                base.OnRequest(room, user, cmd, data);
                return;
            }
            int[] cards = data.GetIntArray("cards") ?? new int[0];
            int[] hand;
            if (!Playing || !hands.TryGetValue(user.Name, out hand) || cards.Length != 13 || cards.Distinct().Count() != 13 || cards.Any(c => !hand.Contains(c)))
            {
                Refuse(room, user, cmd, "Bài xếp không hợp lệ!");
                return;
            }
            hands[user.Name] = cards;
            Submit(room, user, data.GetBool("isSort"));
        }

        private void Submit(SfsRoom room, SfsUser user, bool isSort)
        {
            if (isSort)
            {
                submitted.Add(user.Name);
            }
            else
            {
                submitted.Remove(user.Name);
            }
            SFSObject sort = Command("sortFinish");
            sort.PutUtfString("userName", user.Name);
            sort.PutBool("isSort", isSort);
            SfsServer.SendExtensionToRoom(room, sort);
            if (players.All(p => submitted.Contains(p.Name)))
            {
                Schedule(1, () => GameOver(room));
            }
        }

        private void GameOver(SfsRoom room)
        {
            if (!Playing)
            {
                return;
            }
            if (whiteWinner != null)
            {
                WhiteGameOver(room);
                return;
            }
            long bet = RoomBet(room);
            Dictionary<string, long[]> keys = players.ToDictionary(p => p.Name, p => Chis(hands[p.Name]).Select(Rank).ToArray());
            Dictionary<string, bool> lung = keys.ToDictionary(k => k.Key, k => k.Value[0] < k.Value[1] || k.Value[1] < k.Value[2]);
            Dictionary<string, long> money = players.ToDictionary(p => p.Name, p => 0L);
            Dictionary<string, SFSArray> compares = players.ToDictionary(p => p.Name, p => new SFSArray());
            for (int i = 0; i < players.Count; i++)
            {
                for (int j = i + 1; j < players.Count; j++)
                {
                    string a = players[i].Name;
                    string b = players[j].Name;
                    int[] chi = new int[3];
                    for (int c = 0; c < 3; c++)
                    {
                        chi[c] = lung[a] && lung[b] ? 0 : lung[a] ? -1 : lung[b] ? 1 : Math.Sign(keys[a][c].CompareTo(keys[b][c]));
                    }
                    long amount = chi.Sum() * bet;
                    SfsUser payer = amount > 0 ? players[j] : players[i];
                    SfsUser payee = amount > 0 ? players[i] : players[j];
                    long taken = SfsBots.Take(payer, Math.Abs(amount));
                    SfsBots.Give(payee, taken);
                    money[payee.Name] += taken;
                    money[payer.Name] -= taken;
                    compares[a].AddSFSObject(Compare(b, chi));
                    compares[b].AddSFSObject(Compare(a, chi.Select(x => -x).ToArray()));
                }
            }
            SFSArray result = new SFSArray();
            foreach (SfsUser player in players)
            {
                int[][] chis = Chis(hands[player.Name]);
                SFSObject entry = new SFSObject();
                entry.PutUtfString("userName", player.Name);
                entry.PutUtfString("displayName", DisplayName(player));
                entry.PutBool("isBinhLung", lung[player.Name]);
                for (int c = 0; c < 3; c++)
                {
                    entry.PutInt("rankChi" + (c + 1), (int)(keys[player.Name][c] >> 20));
                    entry.PutIntArray("cardsChi" + (c + 1), chis[c]);
                }
                entry.PutInt("numberSap", 0);
                entry.PutUtfString("bonusMoney", "0");
                entry.PutInt("bonusChi", 0);
                entry.PutUtfString("money", money[player.Name].ToString(CultureInfo.InvariantCulture));
                entry.PutSFSArray("compareList", compares[player.Name]);
                result.AddSFSObject(entry);
            }
            SFSObject over = Command("gameOver");
            over.PutSFSArray("result", result);
            SfsServer.SendExtensionToRoom(room, over);
            EndHand(room, 15);
            RefreshBalances(room, players);
        }

        /// <summary>
        /// The white-win result: no compares; the entries carry scores, money and description only.
        /// </summary>
        private void WhiteGameOver(SfsRoom room)
        {
            long owed = RoomBet(room) * (whiteRank == 22 ? 36 : whiteRank == 21 ? 24 : 6);
            Dictionary<string, long> money = players.ToDictionary(p => p.Name, p => 0L);
            foreach (SfsUser loser in players.FindAll(p => p != whiteWinner))
            {
                long taken = SfsBots.Take(loser, owed);
                SfsBots.Give(whiteWinner, taken);
                money[loser.Name] -= taken;
                money[whiteWinner.Name] += taken;
            }
            SFSArray result = new SFSArray();
            foreach (SfsUser player in players)
            {
                SFSObject entry = new SFSObject();
                entry.PutUtfString("userName", player.Name);
                entry.PutUtfString("displayName", DisplayName(player));
                entry.PutUtfString("score1", "0");
                entry.PutUtfString("score2", "0");
                entry.PutUtfString("score3", "0");
                entry.PutUtfString("money", money[player.Name].ToString(CultureInfo.InvariantCulture));
                entry.PutBool("isBinhLung", false);
                entry.PutIntArray("description", player == whiteWinner ? new[] { whiteRank } : new int[0]);
                result.AddSFSObject(entry);
            }
            SFSObject over = Command("gameOver");
            over.PutSFSArray("result", result);
            SfsServer.SendExtensionToRoom(room, over);
            whiteWinner = null;
            EndHand(room, 15);
            RefreshBalances(room, players);
        }

        /// <summary>
        /// The white-win MauBinhConfig id of 13 cards: 22 a one-suit dragon, 21 a dragon, 19 six
        /// pairs; 0 none.
        /// </summary>
        public static int WhiteRank(int[] hand)
        {
            List<int> counts = hand.GroupBy(c => c / 4).Select(g => g.Count()).ToList();
            if (counts.Count == 13)
            {
                return hand.Select(c => c % 4).Distinct().Count() == 1 ? 22 : 21;
            }
            return counts.Sum(n => n / 2) == 6 ? 19 : 0;
        }

        private static SFSObject Compare(string other, int[] chi)
        {
            SFSObject compare = new SFSObject();
            compare.PutUtfString("userName", other);
            compare.PutIntArray("compareArrays", chi);
            return compare;
        }

        private static int[][] Chis(int[] hand)
        {
            return new[] { hand.Take(5).ToArray(), hand.Skip(5).Take(5).ToArray(), hand.Skip(10).ToArray() };
        }

        /// <summary>
        /// A comparable key of 3 or 5 cards: the kind (1..9) << 20, then five 4-bit ranks (2 = 0 ...
        /// A = 12), the most frequent and highest first.
        /// </summary>
        public static long Rank(int[] cards)
        {
            List<int> ranks = cards.Select(c => (c / 4 + 1) % 13).ToList();
            List<IGrouping<int, int>> groups = ranks.GroupBy(r => r).OrderByDescending(g => g.Count()).ThenByDescending(g => g.Key).ToList();
            List<int> order = groups.SelectMany(g => g).ToList();
            bool five = cards.Length == 5;
            bool flush = five && cards.Select(c => c % 4).Distinct().Count() == 1;
            bool straight = five && groups.Count == 5 && (order[0] - order[4] == 4 || order.SequenceEqual(new[] { 12, 3, 2, 1, 0 }));
            if (straight && order[0] == 12 && order[1] == 3)
            {
                order = new List<int> { 3, 2, 1, 0, 0 };
            }
            int[] counts = groups.Select(g => g.Count()).ToArray();
            int kind = straight && flush ? 9 : counts[0] == 4 ? 8 : counts[0] == 3 && counts.Length > 1 && counts[1] == 2 ? 7 : flush ? 6
                : straight ? 5 : counts[0] == 3 ? 4 : counts[0] == 2 && counts.Length > 1 && counts[1] == 2 ? 3 : counts[0] == 2 ? 2 : 1;
            long key = kind;
            for (int i = 0; i < 5; i++)
            {
                key = (key << 4) | (long)(i < order.Count ? order[i] : 0);
            }
            return key;
        }

        /// <summary>
        /// The bot's arrangement: the best five for chi 1, the best five of the rest for chi 2.
        /// </summary>
        private static int[] Arrange(int[] hand)
        {
            int[] first = Best(hand);
            int[] rest = hand.Except(first).ToArray();
            int[] second = Best(rest);
            return first.Concat(second).Concat(rest.Except(second)).ToArray();
        }

        private static int[] Best(int[] cards)
        {
            int[] best = null;
            long bestKey = -1;
            int n = cards.Length;
            for (int a = 0; a < n; a++)
            for (int b = a + 1; b < n; b++)
            for (int c = b + 1; c < n; c++)
            for (int d = c + 1; d < n; d++)
            for (int e = d + 1; e < n; e++)
            {
                int[] five = { cards[a], cards[b], cards[c], cards[d], cards[e] };
                long key = Rank(five);
                if (key > bestKey)
                {
                    bestKey = key;
                    best = five;
                }
            }
            return best;
        }
    }
}
