// Stands in for the SmartFoxServer 2X game server: what the table games share. A per-game timer that
// runs its step under SfsServer.Sync; bot seats (server-side users with a userInfo variable, shown to
// the client like any user, whose messages go to a socket nobody reads); money moves on humans'
// accounts and bots' in-memory purses; and the card-table flow (playing info, ready, start, master,
// lock, kick) that Sam, Tien Len and Mau Binh share.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Server.Sfs.Data;

namespace Server.Sfs
{
    public static class SfsBots
    {
        private static readonly string[] Names = { "Tuấn Anh", "Minh Châu", "Hoàng Long", "Thu Hà", "Quốc Bảo", "Lan Phương" };
        private static readonly Dictionary<string, long> purses = new Dictionary<string, long>();
        private static SfsSession sink;
        private static int nextId = 900000;
        public static readonly Random Random = new Random();

        public static bool IsBot(SfsUser user)
        {
            return user.Name.StartsWith("bot", StringComparison.Ordinal);
        }

        public static long Money(SfsUser user)
        {
            long money;
            return IsBot(user) ? (purses.TryGetValue(user.Name, out money) ? money : 0) : (long)SfsServer.Accounts.GetMoney(user.Name);
        }

        /// <summary>
        /// Takes up to amount from the user (all he has when short); returns what was taken.
        /// </summary>
        public static long Take(SfsUser user, long amount)
        {
            long taken = Math.Min(Math.Max(0, amount), Money(user));
            Give(user, -taken);
            return taken;
        }

        /// <summary>
        /// Adds delta (may be negative); false, and nothing moved, when the balance would go below 0.
        /// </summary>
        public static bool Give(SfsUser user, long delta)
        {
            if (!IsBot(user))
            {
                return SfsServer.Accounts.AddMoney(user.Name, delta);
            }
            if (Money(user) + delta < 0)
            {
                return false;
            }
            purses[user.Name] = Money(user) + delta;
            return true;
        }

        /// <summary>
        /// USER_VARIABLES_UPDATE of userInfo, for humans through the server, for bots built here.
        /// </summary>
        public static void Refresh(SfsUser user, SfsRoom room)
        {
            if (!IsBot(user))
            {
                SfsServer.RefreshUserInfo(user);
                return;
            }
            SetInfo(user);
            Send(room, "userVars", SfsServer.UserInfoUpdate(user));
        }

        /// <summary>
        /// Seats a bot in the room: USER_ENTER_ROOM to the room, the user count to the zone.
        /// </summary>
        public static SfsUser Add(SfsRoom room)
        {
            SfsUser bot = new SfsUser();
            bot.Id = ++nextId;
            bot.Name = "bot" + bot.Id;
            bot.Zone = room.Zone;
            bot.Session = Sink();
            purses[bot.Name] = 10000000;
            SetInfo(bot);
            room.Users.Add(bot);
            bot.Rooms.Add(room);
            SFSObject entered = new SFSObject();
            entered.PutInt("r", room.Id);
            entered.PutSFSObject("user", bot.ToObject());
            Send(room, "userEnter", entered);
            SfsServer.SendUserCount(room);
            return bot;
        }

        public static void Remove(SfsRoom room, SfsUser bot)
        {
            SFSObject exit = new SFSObject();
            exit.PutInt("r", room.Id);
            exit.PutInt("u", bot.Id);
            Send(room, "userExit", exit);
            room.Users.Remove(bot);
            bot.Rooms.Remove(room);
            purses.Remove(bot.Name);
            SfsServer.SendUserCount(room);
        }

        private static void SetInfo(SfsUser bot)
        {
            SfsServer.SetUserInfo(bot, SfsServer.UserInfo(bot.Name, Names[bot.Id % Names.Length], "", Money(bot).ToString(CultureInfo.InvariantCulture), "0", 0));
        }

        private static void Send(SfsRoom room, string command, SFSObject payload)
        {
            foreach (SfsUser user in room.Users)
            {
                user.Session.Send(command, payload);
            }
        }

        /// <summary>
        /// The bots' session: a loopback socket whose far end is read and dropped.
        /// </summary>
        private static SfsSession Sink()
        {
            if (sink == null)
            {
                TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                TcpClient client = new TcpClient();
                client.Connect((IPEndPoint)listener.LocalEndpoint);
                TcpClient far = listener.AcceptTcpClient();
                listener.Stop();
                Thread drain = new Thread(() =>
                {
                    byte[] buffer = new byte[8192];
                    try
                    {
                        while (far.GetStream().Read(buffer, 0, buffer.Length) > 0)
                        {
                        }
                    }
                    catch (Exception)
                    {
                    }
                });
                drain.IsBackground = true;
                drain.Start();
                sink = new SfsSession(client);
            }
            return sink;
        }
    }

    /// <summary>
    /// A game with one pending timed step (a new Schedule replaces the pending one).
    /// </summary>
    public abstract class SfsTimedGame : SfsGenericGame
    {
        private Timer timer;
        private int generation;

        protected void Schedule(double seconds, Action action)
        {
            int current = ++generation;
            if (timer != null)
            {
                timer.Dispose();
            }
            timer = new Timer(_ =>
            {
                lock (SfsServer.Sync)
                {
                    if (current == generation)
                    {
                        try
                        {
                            action();
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine("[sfs] game step failed: " + e);
                        }
                    }
                }
            }, null, (int)(seconds * 1000), Timeout.Infinite);
        }

        protected void CancelSchedule()
        {
            generation++;
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }
        }

        /// <summary>
        /// userInfo updates (the balance) of those who are still in the room.
        /// </summary>
        protected static void RefreshBalances(SfsRoom room, IEnumerable<SfsUser> users)
        {
            foreach (SfsUser user in users)
            {
                if (room.Users.Contains(user))
                {
                    SfsBots.Refresh(user, room);
                }
            }
        }

        protected static int Humans(SfsRoom room)
        {
            return room.Users.FindAll(u => !SfsBots.IsBot(u)).Count;
        }

        protected static SFSObject Command(string command)
        {
            SFSObject data = new SFSObject();
            data.PutUtfString("command", command);
            return data;
        }

        protected static void Refuse(SfsRoom room, SfsUser user, string command, string description)
        {
            SFSObject refused = Command(command);
            refused.PutBool("success", false);
            refused.PutUtfString("description", description);
            SfsServer.SendExtension(user, refused, room);
        }

        protected static long RoomBet(SfsRoom room)
        {
            ISFSObject details = room.GetObjectVariable("roomDetails");
            return details == null ? 1000 : Math.Max(1, Convert.ToInt64(details.GetData("roomBet").Data, CultureInfo.InvariantCulture));
        }

        protected static string DisplayName(SfsUser user)
        {
            ISFSObject info = user.GetObjectVariable("userInfo");
            return info != null ? info.GetUtfString("displayName") : user.Name;
        }

        /// <summary>
        /// A shuffled deck 0..51; the server's stack_next_deal, when set, goes on top (then cleared).
        /// </summary>
        protected static int[] Deck()
        {
            int[] deck = Enumerable.Range(0, 52).ToArray();
            Shuffle(deck);
            int[] stack = SfsServer.Settings.stack_next_deal;
            if (stack == null)
            {
                return deck;
            }
            SfsServer.Settings.stack_next_deal = null;
            return stack.Concat(deck.Except(stack)).ToArray();
        }

        protected static void Shuffle(int[] cards)
        {
            for (int i = cards.Length - 1; i > 0; i--)
            {
                int j = SfsBots.Random.Next(i + 1);
                int t = cards[i];
                cards[i] = cards[j];
                cards[j] = t;
            }
        }
    }

    /// <summary>
    /// The card tables: the first human is master and starts the game once another seat is ready; a
    /// human alone gets a bot seat (which is always ready). Subclasses deal and play (StartHand) and
    /// drop a leaver from the hand (LeaveHand).
    /// </summary>
    public abstract class SfsCardTable : SfsTimedGame
    {
        protected readonly HashSet<string> Ready = new HashSet<string>();
        protected bool Playing;
        protected string Master = "";
        private bool locked;
        private int vanId;

        protected abstract void StartHand(SfsRoom room, List<SfsUser> players, string van);

        protected abstract void LeaveHand(SfsRoom room, SfsUser user);

        /// <summary>
        /// The cards a user holds now (numCard of the playing info).
        /// </summary>
        protected virtual int CardCount(SfsUser user)
        {
            return 0;
        }

        public override void OnJoin(SfsRoom room, SfsUser user)
        {
            if (Humans(room) == 1 && !SfsBots.IsBot(user))
            {
                Master = user.Name;
            }
        }

        private void SetLocked(SfsRoom room, bool isLock)
        {
            locked = isLock;
            ISFSObject details = room.GetObjectVariable("roomDetails");
            if (details != null && details.GetBool("isLock") != isLock)
            {
                details.PutBool("isLock", isLock);
                SfsServer.SetRoomVariable(room, "roomDetails", details);
            }
        }

        public override void OnLeave(SfsRoom room, SfsUser user)
        {
            Ready.Remove(user.Name);
            if (Playing)
            {
                LeaveHand(room, user);
            }
            if (Humans(room) == 0)
            {
                foreach (SfsUser bot in room.Users.ToArray())
                {
                    SfsBots.Remove(room, bot);
                }
                CancelSchedule();
                Playing = false;
                Ready.Clear();
                Master = "";
                // An empty table opens again for the lobby.
                SetLocked(room, false);
                return;
            }
            if (user.Name == Master)
            {
                Master = room.Users.Find(u => !SfsBots.IsBot(u)).Name;
                Ready.Remove(Master);
                SFSObject master = Command("updateRoomMaster");
                master.PutUtfString("roomMaster", Master);
                SfsServer.SendExtensionToRoom(room, master);
            }
        }

        public override void OnRequest(SfsRoom room, SfsUser user, string cmd, ISFSObject data)
        {
            switch (cmd)
            {
                case "getPlayingInfo":
                    SfsServer.SendExtension(user, TableInfo(room), room);
                    if (room.Users.Count == 1)
                    {
                        SfsBots.Add(room);
                        Schedule(1, () => BotsReady(room));
                    }
                    break;
                case "ready":
                    if (!Playing && user.Name != Master)
                    {
                        SetReady(room, user);
                    }
                    break;
                case "startGame":
                    Start(room, user);
                    break;
                case "lockGameRoom":
                case "unlockGameRoom":
                    if (user.Name == Master)
                    {
                        SetLocked(room, cmd == "lockGameRoom");
                        SfsServer.SendExtensionToRoom(room, Command(cmd));
                    }
                    break;
                case "kickUser":
                    SfsUser target = room.Users.Find(u => u.Name == data.GetUtfString("userName"));
                    if (user.Name != Master || target == null || target == user)
                    {
                        Refuse(room, user, cmd, "Bạn không thể mời người chơi này ra!");
                    }
                    else if (Playing && (Ready.Contains(target.Name) || SfsBots.IsBot(target)))
                    {
                        Refuse(room, user, cmd, "Không thể mời người đang chơi ra!");
                    }
                    else if (SfsBots.IsBot(target))
                    {
                        Ready.Remove(target.Name);
                        SfsBots.Remove(room, target);
                    }
                    else
                    {
                        SFSObject kick = Command("roomMasterKick");
                        kick.PutUtfString("reason", "Bạn bị chủ phòng mời ra khỏi bàn");
                        SfsServer.SendExtension(target, kick, room);
                    }
                    break;
                default:
                    base.OnRequest(room, user, cmd, data);
                    break;
            }
        }

        protected void SetReady(SfsRoom room, SfsUser user)
        {
            Ready.Add(user.Name);
            SFSObject ready = Command("ready");
            ready.PutUtfString("userName", user.Name);
            SfsServer.SendExtensionToRoom(room, ready);
        }

        /// <summary>
        /// Bots are ready whenever no hand is played.
        /// </summary>
        protected void BotsReady(SfsRoom room)
        {
            if (Playing)
            {
                return;
            }
            foreach (SfsUser bot in room.Users.FindAll(SfsBots.IsBot))
            {
                if (SfsBots.Money(bot) < RoomBet(room) * 40)
                {
                    SfsBots.Give(bot, 10000000);
                }
                SetReady(room, bot);
            }
        }

        /// <summary>
        /// Ends the hand: the next one needs fresh readies; bots ready again after the results show.
        /// </summary>
        protected void EndHand(SfsRoom room, double showSeconds)
        {
            Playing = false;
            Ready.Clear();
            Schedule(showSeconds, () => BotsReady(room));
        }

        private void Start(SfsRoom room, SfsUser user)
        {
            long bet = RoomBet(room);
            List<SfsUser> players = room.Users.FindAll(u => u.Name == Master || Ready.Contains(u.Name));
            if (Playing || user.Name != Master)
            {
                Refuse(room, user, "startGame", "Chỉ chủ phòng được bắt đầu ván!");
            }
            else if (players.Count < 2)
            {
                Refuse(room, user, "startGame", "Cần ít nhất 2 người sẵn sàng để bắt đầu!");
            }
            else if (players.Exists(p => SfsBots.Money(p) < bet))
            {
                Refuse(room, user, "startGame", "Có người chơi không đủ tiền cược!");
            }
            else
            {
                Playing = true;
                CancelSchedule();
                SfsServer.SendExtensionToRoom(room, Command("startGame"));
                StartHand(room, players, (++vanId).ToString(CultureInfo.InvariantCulture) + room.Id.ToString("000", CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// getPlayingInfo: seats by room order, the master, who is ready and how many cards each holds.
        /// </summary>
        private SFSObject TableInfo(SfsRoom room)
        {
            return PlayingInfo(room, Playing ? "playing" : "waiting", Master, locked,
                (player, i) => Seat(player, i, CardCount(player), DisplayName(player), Playing && CardCount(player) == 0, Ready.Contains(player.Name)));
        }
    }
}
