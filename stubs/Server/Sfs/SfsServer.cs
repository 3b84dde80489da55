// Stands in for the SmartFoxServer 2X game server: a TCP listener speaking the line protocol of the
// client stand-in (stubs/Sfs2X, Entities/Data/SFSWire.cs). Zones are made on the first login to
// them, each with a "Lobby" room that every user joins right after login; game rooms of a group are
// made the first time that group is searched (SfsGames.DefaultBets). Everything runs under Sync.
//   client -> server: login{u,p,z} join{id|name,pw,lv} leave{r} createRoom{...} findRooms{expr,group,limit}
//     findUsers{expr,room|group,limit} invite{users,secs,params} pubMsg{r,m,params} privMsg{to,m,params}
//     ext{cmd,params,r}
//   server -> client: login loginError roomJoin roomJoinError roomCreateError roomAdd roomRemove
//     userCount userEnter userExit roomFind userFind ext pubMsg privMsg userVars roomVars invitation
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Server.Sfs.Data;

namespace Server.Sfs
{
    public class SfsSession
    {
        private readonly TcpClient client;
        private readonly StreamWriter writer;
        public SfsUser User;

        public SfsSession(TcpClient client)
        {
            this.client = client;
            writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false));
            writer.AutoFlush = true;
        }

        public void Send(string command, SFSObject payload)
        {
            string line = SFSWire.Encode(command, payload);
            try
            {
                lock (writer)
                {
                    writer.Write(line + "\n");
                }
            }
            catch (Exception)
            {
                // The reader loop sees the closed socket and cleans up.
            }
        }

        public void Close()
        {
            try
            {
                client.Close();
            }
            catch (Exception)
            {
            }
        }
    }

    public static class SfsServer
    {
        /// <summary>
        /// Every request, disconnect and game call runs under this lock.
        /// </summary>
        public static readonly object Sync = new object();

        private static readonly Dictionary<string, SfsZone> zones = new Dictionary<string, SfsZone>();
        private static readonly List<SfsSession> sessions = new List<SfsSession>();
        private static TcpListener listener;
        private static int nextUserId;
        private static int nextRoomId;
        private static int nextInvitationId;

        public static ISfsAccounts Accounts { get; private set; }

        /// <summary>
        /// The server's settings: the port and the games' phase lengths.
        /// </summary>
        public static Settings Settings { get; private set; } = new Settings();

        public static void Start(Settings settings, ISfsAccounts accounts)
        {
            Accounts = accounts;
            Settings = settings;
            listener = new TcpListener(IPAddress.Loopback, settings.sfs_port);
            listener.Start();
            Thread thread = new Thread(AcceptLoop);
            thread.IsBackground = true;
            thread.Name = "Sfs accept";
            thread.Start();
        }

        public static void Stop()
        {
            TcpListener old = listener;
            listener = null;
            if (old != null)
            {
                old.Stop();
            }
            lock (Sync)
            {
                foreach (SfsSession session in sessions.ToArray())
                {
                    session.Close();
                }
                sessions.Clear();
                zones.Clear();
            }
        }

        private static void AcceptLoop()
        {
            TcpListener current = listener;
            while (current != null && current == listener)
            {
                TcpClient client;
                try
                {
                    client = current.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                client.NoDelay = true;
                Thread thread = new Thread(() => ClientLoop(client));
                thread.IsBackground = true;
                thread.Name = "Sfs client";
                thread.Start();
            }
        }

        private static void ClientLoop(TcpClient client)
        {
            SfsSession session = new SfsSession(client);
            lock (Sync)
            {
                sessions.Add(session);
            }
            try
            {
                StreamReader reader = new StreamReader(client.GetStream(), new UTF8Encoding(false));
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string command;
                    SFSObject payload;
                    SFSWire.Decode(line, out command, out payload);
                    lock (Sync)
                    {
                        try
                        {
                            Handle(session, command, payload);
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine("[sfs] " + command + " failed: " + e);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            lock (Sync)
            {
                sessions.Remove(session);
                if (session.User != null)
                {
                    LogoutUser(session.User);
                    session.User = null;
                }
            }
            session.Close();
        }

        #region Requests
        private static void Handle(SfsSession session, string command, SFSObject p)
        {
            SfsUser user = session.User;
            if (command == "login")
            {
                Login(session, p);
                return;
            }
            if (user == null)
            {
                return;
            }
            switch (command)
            {
                case "join":
                {
                    SfsRoom room = p.ContainsKey("id") ? user.Zone.GetRoom(p.GetInt("id")) : user.Zone.GetRoom(p.GetUtfString("name"));
                    if (room == null)
                    {
                        SendError(user, "roomJoinError", "Phòng không tồn tại!", 19);
                        return;
                    }
                    JoinRoom(user, room, p.GetUtfString("pw"), p.GetInt("lv"));
                    break;
                }
                case "leave":
                {
                    SfsRoom room = user.Zone.GetRoom(p.GetInt("r"));
                    if (room != null && room.Users.Contains(user))
                    {
                        LeaveRoom(user, room);
                    }
                    break;
                }
                case "createRoom":
                    CreateRoom(user, p);
                    break;
                case "findRooms":
                    FindRooms(user, p);
                    break;
                case "findUsers":
                    FindUsers(user, p);
                    break;
                case "invite":
                    Invite(user, p);
                    break;
                case "pubMsg":
                {
                    SfsRoom room = user.Zone.GetRoom(p.GetInt("r"));
                    if (room != null && room.Users.Contains(user))
                    {
                        SendPublicMessage(room, user, p.GetUtfString("m"), (SFSObject)p.GetSFSObject("params"));
                    }
                    break;
                }
                case "privMsg":
                {
                    SfsUser to = user.Zone.Users.Find(u => u.Id == p.GetInt("to"));
                    if (to == null)
                    {
                        return;
                    }
                    SFSObject msg = new SFSObject();
                    msg.PutSFSObject("sender", user.ToObject());
                    msg.PutUtfString("m", p.GetUtfString("m"));
                    if (p.ContainsKey("params"))
                    {
                        msg.PutSFSObject("params", p.GetSFSObject("params"));
                    }
                    to.Session.Send("privMsg", msg);
                    if (to != user)
                    {
                        user.Session.Send("privMsg", msg);
                    }
                    break;
                }
                case "ext":
                    Extension(user, p.GetUtfString("cmd"), p.GetSFSObject("params") ?? new SFSObject(), p.GetInt("r"));
                    break;
            }
        }

        private static void Login(SfsSession session, SFSObject p)
        {
            if (session.User != null)
            {
                session.Send("loginError", Error("Bạn đã đăng nhập rồi!", 6));
                return;
            }
            string uid = p.GetUtfString("u");
            SfsAccount account;
            if (Accounts == null || !Accounts.CheckSession(uid, p.GetUtfString("p"), out account))
            {
                session.Send("loginError", Error("Phiên đăng nhập đã hết hạn, vui lòng đăng nhập lại!", 2));
                return;
            }
            string zoneName = p.GetUtfString("z");
            if (string.IsNullOrEmpty(zoneName))
            {
                session.Send("loginError", Error("Zone không tồn tại!", 1));
                return;
            }
            SfsZone zone;
            // A zone name not seen before is created here on the spot, while SmartFoxServer 2X
            // answers a login to a zone that is not in its configuration with a login error.
            if (!zones.TryGetValue(zoneName, out zone))
            {
                zone = new SfsZone();
                zone.Name = zoneName;
                zone.Lobby = AddRoom(zone, "Lobby", "default", false);
                zone.Lobby.MaxUsers = 10000;
                zone.Lobby.IsDefault = true;
                zones[zoneName] = zone;
            }
            // A uid that is already logged in to this zone gets a second user with the same name
            // here, while SmartFoxServer 2X by default refuses a second login under a name already
            // in the zone.
            SfsUser user = new SfsUser();
            user.Id = ++nextUserId;
            user.Name = uid;
            user.Account = account;
            user.Zone = zone;
            user.Session = session;
            SetUserInfo(user, UserInfo(user));
            session.User = user;
            zone.Users.Add(user);

            SFSObject answer = new SFSObject();
            answer.PutUtfString("zone", zoneName);
            answer.PutSFSObject("user", user.ToObject());
            SFSArray rooms = new SFSArray();
            foreach (SfsRoom room in zone.Rooms)
            {
                rooms.AddSFSObject(room.ToObject(false));
            }
            answer.PutSFSArray("rooms", rooms);
            answer.PutSFSObject("data", new SFSObject());
            session.Send("login", answer);
            JoinRoom(user, zone.Lobby, "", -1);
        }

        private static void CreateRoom(SfsUser user, SFSObject p)
        {
            string name = p.GetUtfString("name");
            if (string.IsNullOrEmpty(name) || user.Zone.GetRoom(name) != null)
            {
                SendError(user, "roomCreateError", "Tên phòng đã tồn tại!", 12);
                return;
            }
            SfsRoom room = AddRoom(user.Zone, name, p.GetUtfString("group"), p.GetBool("game"));
            room.Password = p.GetUtfString("pw") ?? "";
            room.MaxUsers = Math.Max(1, p.GetInt("max"));
            room.MaxSpectators = p.GetInt("maxSpec");
            room.ExtensionId = p.GetUtfString("extId") ?? "";
            room.ExtensionClass = p.GetUtfString("extClass") ?? "";
            ISFSArray vars = p.GetSFSArray("vars");
            for (int i = 0; i < vars.Count; i++)
            {
                SfsVariable variable = SfsVariable.FromObject(vars.GetSFSObject(i));
                room.Variables[variable.Name] = variable;
            }
            AnnounceRoom(room);
            if (p.GetBool("auto"))
            {
                JoinRoom(user, room, room.Password, p.GetInt("lv"));
            }
        }

        private static void FindRooms(SfsUser user, SFSObject p)
        {
            string group = p.GetUtfString("group");
            if (group != null)
            {
                EnsureDefaultRooms(user.Zone, group);
            }
            ISFSArray expr = p.GetSFSArray("expr");
            int limit = p.GetInt("limit");
            SFSArray found = new SFSArray();
            foreach (SfsRoom room in user.Zone.Rooms)
            {
                if (room == user.Zone.Lobby || (group != null && room.GroupId != group) || !SfsMatch.Matches(expr, room))
                {
                    continue;
                }
                found.AddSFSObject(room.ToObject(false));
                if (limit > 0 && found.Count >= limit)
                {
                    break;
                }
            }
            SFSObject answer = new SFSObject();
            answer.PutSFSArray("rooms", found);
            user.Session.Send("roomFind", answer);
        }

        private static void FindUsers(SfsUser user, SFSObject p)
        {
            List<SfsUser> candidates;
            if (p.ContainsKey("room"))
            {
                SfsRoom room = user.Zone.GetRoom(p.GetInt("room"));
                candidates = room != null ? room.Users : new List<SfsUser>();
            }
            else if (p.ContainsKey("group"))
            {
                string group = p.GetUtfString("group");
                candidates = user.Zone.Users.FindAll(u => u.Rooms.Exists(r => r.GroupId == group));
            }
            else
            {
                candidates = user.Zone.Users;
            }
            ISFSArray expr = p.GetSFSArray("expr");
            int limit = p.GetInt("limit");
            SFSArray found = new SFSArray();
            foreach (SfsUser candidate in candidates)
            {
                if (candidate == user || !SfsMatch.Matches(expr, candidate))
                {
                    continue;
                }
                found.AddSFSObject(candidate.ToObject());
                if (limit > 0 && found.Count >= limit)
                {
                    break;
                }
            }
            SFSObject answer = new SFSObject();
            answer.PutSFSArray("users", found);
            user.Session.Send("userFind", answer);
        }

        private static void Invite(SfsUser user, SFSObject p)
        {
            foreach (int id in p.GetIntArray("users") ?? new int[0])
            {
                SfsUser invitee = user.Zone.Users.Find(u => u.Id == id);
                if (invitee == null || invitee == user)
                {
                    continue;
                }
                SFSObject invitation = new SFSObject();
                invitation.PutInt("id", ++nextInvitationId);
                invitation.PutSFSObject("inviter", user.ToObject());
                invitation.PutInt("secs", p.GetInt("secs"));
                invitation.PutSFSObject("params", p.GetSFSObject("params") ?? new SFSObject());
                // The invitation is only sent on: this stub keeps no record of it, so nothing here
                // handles the invitee's reply or the expiry after secs, both of which
                // SmartFoxServer 2X handles and reports back to the inviter.
                invitee.Session.Send("invitation", invitation);
            }
        }

        /// <summary>
        /// A room extension request goes to the game of that room; one without a room to the game
        /// room the user sits in; with neither (the lobby's heartbeat) it is dropped.
        /// </summary>
        private static void Extension(SfsUser user, string cmd, ISFSObject data, int roomId)
        {
            // Unlike SmartFoxServer 2X, which hands an extension request without a room to the
            // zone's extension, this stub has no zone extension and falls back to the user's last
            // joined game room.
            SfsRoom room = roomId >= 0 ? user.Zone.GetRoom(roomId) : user.GameRoom;
            if (room == null || !room.Users.Contains(user) || room.Game == null)
            {
                return;
            }
            room.Game.OnRequest(room, user, cmd, data);
        }
        #endregion

        #region Rooms
        private static SfsRoom AddRoom(SfsZone zone, string name, string group, bool isGame)
        {
            SfsRoom room = new SfsRoom();
            room.Id = ++nextRoomId;
            room.Name = name;
            room.GroupId = string.IsNullOrEmpty(group) ? "default" : group;
            room.IsGame = isGame;
            room.Zone = zone;
            if (isGame)
            {
                room.Kind = SfsGames.KindOf(zone.Name, room.GroupId);
                room.Game = SfsGames.Create(room);
            }
            zone.Rooms.Add(room);
            return room;
        }

        private static void AnnounceRoom(SfsRoom room)
        {
            SFSObject added = new SFSObject();
            added.PutSFSObject("room", room.ToObject(false));
            foreach (SfsUser other in room.Zone.Users)
            {
                other.Session.Send("roomAdd", added);
            }
        }

        private static void EnsureDefaultRooms(SfsZone zone, string group)
        {
            if (zone.Rooms.Exists(r => r.GroupId == group))
            {
                return;
            }
            string kind = SfsGames.KindOf(zone.Name, group);
            int number = 1;
            foreach (long bet in SfsGames.DefaultBets(kind))
            {
                string name = zone.Name + "_" + group + "_" + number++;
                SfsRoom room = AddRoom(zone, name, group, true);
                room.IsDefault = true;
                room.MaxUsers = SfsGames.DefaultMaxUsers(kind);
                room.Variables["roomDetails"] = new SfsVariable
                {
                    Name = "roomDetails",
                    Value = new SFSDataWrapper(SFSDataType.SFS_OBJECT, SfsGames.DefaultRoomDetails(name, bet)),
                    IsPersistent = true
                };
                AnnounceRoom(room);
            }
        }

        /// <summary>
        /// ROOM_JOIN to the user, USER_ENTER_ROOM to the others; then the room to leave is left
        /// (USER_EXIT_ROOM to the user himself and its users); then the game hears of the join.
        /// </summary>
        private static void JoinRoom(SfsUser user, SfsRoom room, string password, int roomIdToLeave)
        {
            if (room.Users.Contains(user))
            {
                SendError(user, "roomJoinError", "Bạn đã ở trong phòng này!", 21);
                return;
            }
            if (!string.IsNullOrEmpty(room.Password) && room.Password != password)
            {
                SendError(user, "roomJoinError", "Sai mật khẩu phòng!", 20);
                return;
            }
            if (room.Users.Count >= room.MaxUsers)
            {
                SendError(user, "roomJoinError", "Phòng đã đầy!", 20);
                return;
            }
            room.Users.Add(user);
            user.Rooms.Add(room);
            SFSObject joined = new SFSObject();
            joined.PutSFSObject("room", room.ToObject(true));
            user.Session.Send("roomJoin", joined);
            SFSObject entered = new SFSObject();
            entered.PutInt("r", room.Id);
            entered.PutSFSObject("user", user.ToObject());
            foreach (SfsUser other in room.Users)
            {
                if (other != user)
                {
                    other.Session.Send("userEnter", entered);
                }
            }
            SendUserCount(room);
            if (roomIdToLeave >= 0 && roomIdToLeave != room.Id)
            {
                SfsRoom old = user.Rooms.Find(r => r.Id == roomIdToLeave);
                if (old != null)
                {
                    LeaveRoom(user, old);
                }
            }
            if (room.Game != null)
            {
                room.Game.OnJoin(room, user);
            }
        }

        private static void LeaveRoom(SfsUser user, SfsRoom room)
        {
            SFSObject exit = new SFSObject();
            exit.PutInt("r", room.Id);
            exit.PutInt("u", user.Id);
            foreach (SfsUser member in room.Users)
            {
                member.Session.Send("userExit", exit);
            }
            room.Users.Remove(user);
            user.Rooms.Remove(room);
            SendUserCount(room);
            if (room.Game != null)
            {
                room.Game.OnLeave(room, user);
            }
            if (!room.IsDefault && room.Users.Count == 0)
            {
                room.Zone.Rooms.Remove(room);
                SFSObject removed = new SFSObject();
                removed.PutInt("r", room.Id);
                foreach (SfsUser other in room.Zone.Users)
                {
                    other.Session.Send("roomRemove", removed);
                }
            }
        }

        /// <summary>
        /// The room's user count to the zone's users outside it.
        /// </summary>
        public static void SendUserCount(SfsRoom room)
        {
            SFSObject count = new SFSObject();
            count.PutInt("r", room.Id);
            count.PutInt("u", room.Users.Count);
            // The spectator count is always 0 in this stub, unlike SmartFoxServer 2X, which
            // reports how many spectators a game room really holds.
            count.PutInt("s", 0);
            foreach (SfsUser other in room.Zone.Users)
            {
                if (!room.Users.Contains(other))
                {
                    other.Session.Send("userCount", count);
                }
            }
        }

        private static void LogoutUser(SfsUser user)
        {
            foreach (SfsRoom room in user.Rooms.ToArray())
            {
                LeaveRoom(user, room);
            }
            user.Zone.Users.Remove(user);
        }
        #endregion

        #region For the games
        /// <summary>
        /// EXTENSION_RESPONSE to one user; the client dispatches on data's "command".
        /// </summary>
        public static void SendExtension(SfsUser user, ISFSObject data, SfsRoom room)
        {
            SFSObject message = new SFSObject();
            message.PutUtfString("cmd", data.GetUtfString("command") ?? "");
            message.PutSFSObject("params", data);
            message.PutInt("r", room != null ? room.Id : -1);
            user.Session.Send("ext", message);
        }

        public static void SendExtensionToRoom(SfsRoom room, ISFSObject data)
        {
            foreach (SfsUser user in room.Users)
            {
                SendExtension(user, data, room);
            }
        }

        /// <summary>
        /// PUBLIC_MESSAGE to everyone in the room, the sender too.
        /// </summary>
        public static void SendPublicMessage(SfsRoom room, SfsUser sender, string message, ISFSObject data)
        {
            SFSObject msg = new SFSObject();
            msg.PutInt("r", room.Id);
            msg.PutInt("sender", sender.Id);
            msg.PutUtfString("m", message ?? "");
            if (data != null)
            {
                msg.PutSFSObject("params", data);
            }
            foreach (SfsUser user in room.Users)
            {
                user.Session.Send("pubMsg", msg);
            }
        }

        /// <summary>
        /// Sets (or, with null, removes) a room variable and pushes ROOM_VARIABLES_UPDATE to the room.
        /// </summary>
        public static void SetRoomVariable(SfsRoom room, string name, ISFSObject value)
        {
            SfsVariable variable = new SfsVariable { Name = name, Value = new SFSDataWrapper(SFSDataType.SFS_OBJECT, value), IsPersistent = true };
            if (value == null)
            {
                room.Variables.Remove(name);
            }
            else
            {
                room.Variables[name] = variable;
            }
            SFSObject update = new SFSObject();
            update.PutInt("r", room.Id);
            SFSArray vars = new SFSArray();
            vars.AddSFSObject(variable.ToObject());
            update.PutSFSArray("vars", vars);
            update.PutUtfStringArray("changed", new[] { name });
            foreach (SfsUser user in room.Users)
            {
                user.Session.Send("roomVars", update);
            }
        }

        /// <summary>
        /// Rebuilds the userInfo variable from the account (balance included) and pushes
        /// USER_VARIABLES_UPDATE to the user and everyone who shares a room with him.
        /// </summary>
        public static void RefreshUserInfo(SfsUser user)
        {
            SetUserInfo(user, UserInfo(user));
            SFSObject update = UserInfoUpdate(user);
            List<SfsUser> targets = new List<SfsUser> { user };
            foreach (SfsRoom room in user.Rooms)
            {
                foreach (SfsUser other in room.Users)
                {
                    if (!targets.Contains(other))
                    {
                        targets.Add(other);
                    }
                }
            }
            foreach (SfsUser target in targets)
            {
                target.Session.Send("userVars", update);
            }
        }

        /// <summary>
        /// The userInfo user variable: amounts are numeric strings, vipIndex and device Ints.
        /// </summary>
        public static SFSObject UserInfo(SfsUser user)
        {
            SfsAccount account = user.Account ?? new SfsAccount();
            return UserInfo(user.Name, string.IsNullOrEmpty(account.DisplayName) ? (account.UserName ?? user.Name) : account.DisplayName, account.Avatar ?? "",
                Accounts.GetMoney(user.Name).ToString("0.##", CultureInfo.InvariantCulture), account.VipPoint.ToString(CultureInfo.InvariantCulture), account.VipIndex);
        }

        /// <summary>
        /// The userInfo variable of a human or a bot; money goes to money, coin and cash.
        /// </summary>
        public static SFSObject UserInfo(string userName, string displayName, string avatar, string money, string vipPoint, int vipIndex)
        {
            SFSObject info = new SFSObject();
            info.PutUtfString("userName", userName);
            info.PutUtfString("displayName", displayName);
            info.PutUtfString("avatar", avatar);
            info.PutUtfString("money", money);
            info.PutUtfString("coin", money);
            info.PutUtfString("cash", money);
            info.PutUtfString("sex", "1");
            info.PutUtfString("vipPoint", vipPoint);
            info.PutInt("vipIndex", vipIndex);
            info.PutInt("device", 0);
            info.PutUtfString("level", "1");
            return info;
        }

        public static void SetUserInfo(SfsUser user, SFSObject info)
        {
            user.Variables["userInfo"] = new SfsVariable { Name = "userInfo", Value = new SFSDataWrapper(SFSDataType.SFS_OBJECT, info) };
        }

        /// <summary>
        /// USER_VARIABLES_UPDATE of the user's userInfo.
        /// </summary>
        public static SFSObject UserInfoUpdate(SfsUser user)
        {
            SFSObject update = new SFSObject();
            update.PutSFSObject("user", user.ToObject());
            update.PutUtfStringArray("changed", new[] { "userInfo" });
            return update;
        }
        #endregion

        private static SFSObject Error(string message, short code)
        {
            SFSObject error = new SFSObject();
            error.PutUtfString("msg", message);
            error.PutShort("code", code);
            return error;
        }

        private static void SendError(SfsUser user, string command, string message, short code)
        {
            user.Session.Send(command, Error(message, code));
        }
    }
}
