// Stands in for the SmartFoxServer 2X game server: the Xoc Dia and Bau Cua room extension. Rounds run
// on their own while a human sits in the room: coinsThrowingState -> bettingState (15 s) ->
// refundState (3 s) -> resultsState + gameResult -> 6 s -> next round (the lengths from the server's
// settings). Stakes are taken from the
// balance when placed; the winnings are paid at the result and pushed as userInfo updates.
//   Xoc Dia: four coins, each white or red. Gates: 0 even whites (chẵn), 1 odd (lẻ), 2 four red,
//     3 four white, 4 three red one white, 5 three white one red; they pay 1, 1, 12, 12, 3, 3 to 1.
//     The house is banker unless a player with coin >= maxBet x 20 asked to be (from the next
//     round); a player banker takes the losing stakes, pays the wins and may refund gate 0 or 1 in
//     the refund phase. 1% of each round's stakes feeds a pot, won by the biggest stake on a
//     four-of-a-colour gate that comes up.
//   Bau Cua: three dice of six faces (gates 0..5); a gate pays its stake once per matching die.
using System;
using System.Collections.Generic;
using System.Globalization;
using Server.Sfs.Data;

namespace Server.Sfs
{
    public class SfsXocDiaGame : SfsTimedGame
    {
        private static readonly int[] XocDiaPays = { 1, 1, 12, 12, 3, 3 };

        private class Stake
        {
            public SfsUser User;
            public int Gate;
            public long Value;
        }

        private readonly bool bauCua;
        private readonly List<Stake> stakes = new List<Stake>();
        private readonly List<int> history = new List<int>();
        private string phase = "waiting";
        private SfsUser banker;
        private SfsUser nextBanker;
        private int lastWhite;
        private long pot;

        public SfsXocDiaGame(bool bauCua)
        {
            this.bauCua = bauCua;
        }

        public override void OnJoin(SfsRoom room, SfsUser user)
        {
            SFSObject statistic = new SFSObject();
            statistic.PutIntArray("resultQueue", history.ToArray());
            SFSObject master = new SFSObject();
            master.PutBool("isRoomMaster", banker == user);
            master.PutUtfString("playerName", banker != null ? banker.Name : "system");
            master.PutBool("isBot", false);
            master.PutBool("isQuit", false);
            SFSObject info = new SFSObject();
            info.PutUtfString("gameState", phase);
            info.PutUtfString("jackPot", pot.ToString(CultureInfo.InvariantCulture));
            info.PutInt("redNumber", 4 - lastWhite);
            info.PutInt("whiteNumber", lastWhite);
            info.PutSFSObject("statistic", statistic);
            info.PutSFSObject("roomMasterInfo", master);
            SFSObject enter = Command("didEnter");
            enter.PutSFSObject("gameInfo", info);
            SfsServer.SendExtension(user, enter, room);
            if (phase == "waiting")
            {
                Schedule(1, () => NewRound(room));
            }
        }

        public override void OnLeave(SfsRoom room, SfsUser user)
        {
            if (phase == "betting" || phase == "refund")
            {
                foreach (Stake stake in stakes.FindAll(s => s.User == user))
                {
                    SfsBots.Give(user, stake.Value);
                }
            }
            stakes.RemoveAll(s => s.User == user);
            if (nextBanker == user)
            {
                nextBanker = null;
            }
            if (banker == user)
            {
                banker = null;
                SendMaster(room);
            }
            if (Humans(room) == 0)
            {
                CancelSchedule();
                phase = "waiting";
            }
        }

        public override void OnRequest(SfsRoom room, SfsUser user, string cmd, ISFSObject data)
        {
            switch (cmd)
            {
                case "bet":
                    Bet(room, user, data.GetInt("betType"), data.GetInt("betValue"));
                    break;
                case "unbet":
                    List<Stake> mine = stakes.FindAll(s => s.User == user);
                    if (phase != "betting" || mine.Count == 0)
                    {
                        Refuse(room, user, cmd, phase != "betting" ? "Đã hết thời gian đặt cược!" : "Bạn chưa đặt cửa nào!");
                        return;
                    }
                    foreach (Stake stake in mine)
                    {
                        SfsBots.Give(user, stake.Value);
                    }
                    stakes.RemoveAll(s => s.User == user);
                    SFSObject unbet = Command("unbet");
                    unbet.PutUtfString("userName", user.Name);
                    unbet.PutBool("success", true);
                    SfsServer.SendExtensionToRoom(room, unbet);
                    break;
                case "requestRoomMaster":
                    if (bauCua || banker != null || nextBanker != null)
                    {
                        Refuse(room, user, cmd, "Bàn đã có người làm cái!");
                    }
                    else if (SfsBots.Money(user) < MaxBet(room) * 20)
                    {
                        Refuse(room, user, cmd, "Bạn không đủ tiền để làm cái!");
                    }
                    else
                    {
                        nextBanker = user;
                        SFSObject request = Command("requestRoomMaster");
                        request.PutUtfString("userName", user.Name);
                        SfsServer.SendExtensionToRoom(room, request);
                    }
                    break;
                case "refund":
                    int gate = data.GetInt("gate");
                    if (bauCua || user != banker || phase != "refund" || gate < 0 || gate > 1)
                    {
                        Refuse(room, user, cmd, "Không thể hoàn cửa lúc này!");
                        return;
                    }
                    foreach (Stake stake in stakes.FindAll(s => s.Gate == gate))
                    {
                        SfsBots.Give(stake.User, stake.Value);
                    }
                    stakes.RemoveAll(s => s.Gate == gate);
                    SFSObject refund = Command("refund");
                    refund.PutInt("gateRefund", gate);
                    SfsServer.SendExtensionToRoom(room, refund);
                    break;
                default:
                    base.OnRequest(room, user, cmd, data);
                    break;
            }
        }

        private static long MaxBet(SfsRoom room)
        {
            ISFSObject details = room.GetObjectVariable("roomDetails");
            return details != null && details.ContainsKey("maxBet") ? details.GetInt("maxBet") : RoomBet(room) * 100;
        }

        private void Bet(SfsRoom room, SfsUser user, int gate, int value)
        {
            long placed = 0;
            stakes.FindAll(s => s.User == user).ForEach(s => placed += s.Value);
            string refusal = phase != "betting" ? "Đã hết thời gian đặt cược!"
                : user == banker ? "Nhà cái không được đặt cửa!"
                : gate < 0 || gate > 5 || value <= 0 ? "Cửa cược không hợp lệ!"
                : placed + value > MaxBet(room) ? "Không được cược quá mức cược của bàn!"
                : !SfsBots.Give(user, -value) ? "Không đủ tiền để đặt cửa"
                : null;
            if (refusal != null)
            {
                Refuse(room, user, "bet", refusal);
                return;
            }
            stakes.Add(new Stake { User = user, Gate = gate, Value = value });
            SFSObject betInfo = new SFSObject();
            betInfo.PutInt("betType", gate);
            betInfo.PutInt("betValue", value);
            SFSObject bet = Command("bet");
            bet.PutUtfString("userName", user.Name);
            bet.PutSFSObject("betInfo", betInfo);
            bet.PutBool("success", true);
            SfsServer.SendExtensionToRoom(room, bet);
        }

        private void SendMaster(SfsRoom room)
        {
            SFSObject master = new SFSObject();
            master.PutUtfString("playerName", banker != null ? banker.Name : "system");
            master.PutBool("isRoomMaster", banker != null);
            SFSObject update = Command("updateRoomMaster");
            update.PutSFSObject("roomMasterInfo", master);
            SfsServer.SendExtensionToRoom(room, update);
        }

        private void NewRound(SfsRoom room)
        {
            if (Humans(room) == 0)
            {
                phase = "waiting";
                return;
            }
            stakes.Clear();
            if (nextBanker != null && room.Users.Contains(nextBanker))
            {
                banker = nextBanker;
                SendMaster(room);
            }
            nextBanker = null;
            if (banker != null && SfsBots.Money(banker) < MaxBet(room) * 20)
            {
                banker = null;
                SendMaster(room);
            }
            phase = "coinsThrowing";
            SetGameInfo(room);
            SfsServer.SendExtensionToRoom(room, Command("coinsThrowingState"));
            Settings settings = SfsServer.Settings;
            Schedule(3, () =>
            {
                phase = "betting";
                SFSObject betting = Command("bettingState");
                betting.PutInt("leaveSecond", (int)(settings.xocdia_bet_seconds * 1000));
                SfsServer.SendExtensionToRoom(room, betting);
                Schedule(settings.xocdia_bet_seconds, () =>
                {
                    phase = "refund";
                    SFSObject refund = Command("refundState");
                    refund.PutInt("leaveSecond", (int)(settings.xocdia_refund_seconds * 1000));
                    SfsServer.SendExtensionToRoom(room, refund);
                    Schedule(settings.xocdia_refund_seconds, () => Result(room));
                });
            });
        }

        /// <summary>
        /// Throws the coins or dice and pays every stake: a winning stake gets back stake x (pay + 1).
        /// </summary>
        private void Result(SfsRoom room)
        {
            phase = "results";
            int white = 0;
            List<int> winning = new List<int>();
            int[] dice = new int[3];
            if (bauCua)
            {
                for (int i = 0; i < 3; i++)
                {
                    dice[i] = SfsBots.Random.Next(6);
                }
                winning.AddRange(dice);
            }
            else
            {
                for (int i = 0; i < 4; i++)
                {
                    white += SfsBots.Random.Next(2);
                }
                winning.Add(white % 2 == 0 ? 0 : 1);
                int count = white == 0 ? 2 : white == 4 ? 3 : white == 1 ? 4 : white == 3 ? 5 : -1;
                if (count >= 0)
                {
                    winning.Add(count);
                }
                lastWhite = white;
                history.Add(white);
                if (history.Count > 12)
                {
                    history.RemoveAt(0);
                }
            }

            long bankerAdd = 0;
            long staked = 0;
            Dictionary<SfsUser, SFSArray> entries = new Dictionary<SfsUser, SFSArray>();
            foreach (Stake stake in stakes)
            {
                staked += stake.Value;
                int pays = bauCua ? Array.FindAll(dice, d => d == stake.Gate).Length : winning.Contains(stake.Gate) ? XocDiaPays[stake.Gate] : 0;
                long back = pays > 0 ? stake.Value * (pays + 1) : 0;
                bankerAdd += stake.Value - back;
                if (back > 0)
                {
                    SfsBots.Give(stake.User, back);
                }
                SFSObject entry = new SFSObject();
                entry.PutInt("betType", stake.Gate);
                entry.PutInt("betValue", (int)stake.Value);
                entry.PutInt("totalAdd", (int)Math.Min(int.MaxValue, back));
                if (!entries.ContainsKey(stake.User))
                {
                    entries[stake.User] = new SFSArray();
                }
                entries[stake.User].AddSFSObject(entry);
            }
            if (banker != null)
            {
                if (!SfsBots.Give(banker, bankerAdd))
                {
                    bankerAdd = -SfsBots.Take(banker, -bankerAdd);
                }
                SFSObject entry = new SFSObject();
                entry.PutInt("totalAdd", (int)Math.Max(int.MinValue, Math.Min(int.MaxValue, bankerAdd)));
                entries[banker] = new SFSArray();
                entries[banker].AddSFSObject(entry);
            }

            SFSObject bankerInfo = new SFSObject();
            bankerInfo.PutInt("whiteNumber", white);
            bankerInfo.PutInt("moneyAdd", (int)Math.Max(int.MinValue, Math.Min(int.MaxValue, bankerAdd)));
            SFSObject gameInfo = new SFSObject();
            gameInfo.PutSFSObject("banker", bankerInfo);
            gameInfo.PutIntArray("resultIndex", winning.ToArray());
            SFSObject results = Command("resultsState");
            results.PutSFSObject("gameInfo", gameInfo);
            SfsServer.SendExtensionToRoom(room, results);

            if (!bauCua)
            {
                Jackpot(room, staked, white);
            }

            SFSArray playerResult = new SFSArray();
            foreach (KeyValuePair<SfsUser, SFSArray> pair in entries)
            {
                SFSObject betInfo = new SFSObject();
                betInfo.PutUtfString("playerName", pair.Key.Name);
                betInfo.PutInt("cash", (int)Math.Min(int.MaxValue, SfsBots.Money(pair.Key)));
                betInfo.PutSFSArray("betInfo", pair.Value);
                SFSObject player = new SFSObject();
                player.PutBool("isRoomMaster", pair.Key == banker);
                player.PutSFSObject("betInfo", betInfo);
                playerResult.AddSFSObject(player);
            }
            SFSObject result = Command("gameResult");
            result.PutSFSArray("playerResult", playerResult);
            SfsServer.SendExtensionToRoom(room, result);
            RefreshBalances(room, entries.Keys);
            stakes.Clear();
            Schedule(SfsServer.Settings.xocdia_next_round_seconds, () => NewRound(room));
        }

        private void Jackpot(SfsRoom room, long staked, int white)
        {
            pot += staked / 100;
            int gate = white == 0 ? 2 : white == 4 ? 3 : -1;
            Stake best = null;
            foreach (Stake stake in stakes)
            {
                if (stake.Gate == gate && (best == null || stake.Value > best.Value))
                {
                    best = stake;
                }
            }
            if (best != null && pot > 0)
            {
                SfsBots.Give(best.User, pot);
                SFSObject won = Command("jackPot");
                won.PutUtfString("userName", best.User.Name);
                won.PutUtfString("displayName", DisplayName(best.User));
                won.PutUtfString("moneyAdd", pot.ToString(CultureInfo.InvariantCulture));
                SfsServer.SendExtensionToRoom(room, won);
                pot = 0;
            }
            SetGameInfo(room);
        }

        private void SetGameInfo(SfsRoom room)
        {
            SFSObject info = new SFSObject();
            info.PutUtfString("jackPot", pot.ToString(CultureInfo.InvariantCulture));
            info.PutUtfString("gameState", phase);
            SfsServer.SetRoomVariable(room, "gameInfo", info);
        }
    }
}
