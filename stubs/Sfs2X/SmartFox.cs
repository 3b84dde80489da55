// Stands in for the SmartFoxServer 2X client API (Sfs2X.SmartFox): the client. It talks to the server
// stand-in over one TCP connection, one JSON message a line (see Entities/Data/SFSWire.cs). A reader
// thread queues what arrives; ProcessEvents (called by the game every frame) applies it to the
// client's state (rooms, users, variables) and raises the events on the caller's thread.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Invitation;
using Sfs2X.Entities.Managers;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using Sfs2X.Util;

namespace Sfs2X
{
    public class SmartFox
    {
        private readonly object sync = new object();
        private readonly Queue<Action> queue = new Queue<Action>();
        private readonly Dictionary<string, List<EventListenerDelegate>> listeners = new Dictionary<string, List<EventListenerDelegate>>();
        private SFSRoomManager roomManager = new SFSRoomManager();
        private SFSUserManager userManager = new SFSUserManager();
        private TcpClient client;
        private StreamWriter writer;
        private volatile bool connected;
        private volatile bool connecting;
        private int connection;

        public SmartFox()
        {
            ThreadSafeMode = true;
        }

        public SmartFox(bool debug) : this()
        {
            Debug = debug;
        }

        /// <summary>
        /// Here Debug only turns on the console line for a request that is dropped while not
        /// connected; in the client library it turns on its own debug logging.
        /// </summary>
        public bool Debug { get; set; }

        /// <summary>
        /// true: events wait in the queue for ProcessEvents; false: they are raised on the reader thread.
        /// </summary>
        public bool ThreadSafeMode { get; set; }

        public ConfigData Config { get; private set; }
        public bool IsConnected { get { return connected; } }
        public bool IsConnecting { get { return connecting; } }
        public string CurrentIp { get; private set; }
        public int CurrentPort { get; private set; }
        public string CurrentZone { get; private set; }
        public User MySelf { get; set; }
        public Room LastJoinedRoom { get; set; }
        public IRoomManager RoomManager { get { return roomManager; } }
        public IUserManager UserManager { get { return userManager; } }
        public List<Room> RoomList { get { return roomManager.GetRoomList(); } }
        public List<Room> JoinedRooms { get { return roomManager.GetJoinedRooms(); } }

        public Room GetRoomById(int id)
        {
            return roomManager.GetRoomById(id);
        }

        public Room GetRoomByName(string name)
        {
            return roomManager.GetRoomByName(name);
        }

        public List<Room> GetRoomListFromGroup(string groupId)
        {
            return roomManager.GetRoomListFromGroup(groupId);
        }

        #region Listeners
        public void AddEventListener(string eventType, EventListenerDelegate listener)
        {
            lock (listeners)
            {
                List<EventListenerDelegate> list;
                if (!listeners.TryGetValue(eventType, out list))
                {
                    list = new List<EventListenerDelegate>();
                    listeners[eventType] = list;
                }
                if (!list.Contains(listener))
                {
                    list.Add(listener);
                }
            }
        }

        public void RemoveEventListener(string eventType, EventListenerDelegate listener)
        {
            lock (listeners)
            {
                List<EventListenerDelegate> list;
                if (listeners.TryGetValue(eventType, out list))
                {
                    list.Remove(listener);
                }
            }
        }

        public void RemoveAllEventListeners()
        {
            lock (listeners)
            {
                listeners.Clear();
            }
        }

        private void Dispatch(string type, Hashtable args)
        {
            EventListenerDelegate[] targets;
            lock (listeners)
            {
                List<EventListenerDelegate> list;
                if (!listeners.TryGetValue(type, out list) || list.Count == 0)
                {
                    return;
                }
                targets = list.ToArray();
            }
            SFSEvent evt = new SFSEvent(type, args);
            evt.Target = this;
            foreach (EventListenerDelegate listener in targets)
            {
                listener(evt);
            }
        }

        private void Enqueue(Action action)
        {
            if (ThreadSafeMode)
            {
                lock (queue)
                {
                    queue.Enqueue(action);
                }
            }
            else
            {
                lock (sync)
                {
                    action();
                }
            }
        }

        /// <summary>
        /// Raises every queued event, in arrival order, on the caller's thread.
        /// </summary>
        public void ProcessEvents()
        {
            while (true)
            {
                Action action;
                lock (queue)
                {
                    if (queue.Count == 0)
                    {
                        return;
                    }
                    action = queue.Dequeue();
                }
                lock (sync)
                {
                    action();
                }
            }
        }
        #endregion

        #region Connection
        public void Connect(ConfigData cfg)
        {
            Config = cfg;
            Connect(cfg.Host, cfg.Port);
        }

        public void Connect(string host, int port)
        {
            if (connected || connecting)
            {
                return;
            }
            if (Config == null)
            {
                Config = new ConfigData();
                Config.Host = host;
                Config.Port = port;
            }
            connecting = true;
            CurrentIp = host;
            CurrentPort = port;
            int id = Interlocked.Increment(ref connection);
            Thread thread = new Thread(() => Run(host, port, id));
            thread.IsBackground = true;
            thread.Name = "Sfs2X reader";
            thread.Start();
        }

        public void Disconnect()
        {
            if (!connected)
            {
                return;
            }
            Interlocked.Increment(ref connection);
            CloseSocket();
            Enqueue(() => HandleLost("manual"));
        }

        private void CloseSocket()
        {
            connected = false;
            TcpClient old = client;
            client = null;
            writer = null;
            if (old != null)
            {
                try
                {
                    old.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        private void Run(string host, int port, int id)
        {
            TcpClient tcp = new TcpClient();
            StreamReader reader;
            try
            {
                tcp.NoDelay = true;
                tcp.Connect(host, port);
                NetworkStream stream = tcp.GetStream();
                reader = new StreamReader(stream, new UTF8Encoding(false));
                writer = new StreamWriter(stream, new UTF8Encoding(false));
                writer.AutoFlush = true;
                client = tcp;
                connected = true;
                connecting = false;
            }
            catch (Exception e)
            {
                // A failed TCP connect is reported at once as CONNECTION with success false. The
                // client library can instead retry over its HTTP tunnel (BlueBox) when its config
                // allows it, and there is no such fallback here.
                tcp.Close();
                connecting = false;
                Enqueue(() =>
                {
                    Hashtable args = new Hashtable();
                    args["success"] = false;
                    args["errorMessage"] = e.Message;
                    Dispatch(SFSEvent.CONNECTION, args);
                });
                return;
            }
            // CONNECTION with success true is queued as soon as the TCP connect returns. The
            // client library raises it only after its handshake with the server has completed, and
            // there is no handshake here.
            Enqueue(() =>
            {
                Hashtable args = new Hashtable();
                args["success"] = true;
                Dispatch(SFSEvent.CONNECTION, args);
            });
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string command;
                    SFSObject payload;
                    SFSWire.Decode(line, out command, out payload);
                    Enqueue(() => Handle(command, payload));
                }
            }
            catch (Exception)
            {
            }
            // A socket that closes is reported straight away as CONNECTION_LOST with reason
            // unknown. The client library may first try to reconnect and raise CONNECTION_RETRY
            // when the server enables reconnection, and there is no such retry here.
            if (id == connection)
            {
                CloseSocket();
                Enqueue(() => HandleLost("unknown"));
            }
        }

        public void Send(IRequest request)
        {
            Requests.BaseRequest baseRequest = (Requests.BaseRequest)request;
            StreamWriter w = writer;
            if (!connected || w == null)
            {
                if (Debug)
                {
                    Console.WriteLine("[SFS] not connected, request dropped: " + baseRequest.Command);
                }
                return;
            }
            string line;
            lock (sync)
            {
                line = SFSWire.Encode(baseRequest.Command, baseRequest.Build(this));
            }
            try
            {
                lock (w)
                {
                    w.Write(line + "\n");
                }
            }
            catch (Exception)
            {
                // The reader thread reports the lost connection.
            }
        }

        private void HandleLost(string reason)
        {
            MySelf = null;
            LastJoinedRoom = null;
            CurrentZone = null;
            roomManager.Clear();
            userManager.Clear();
            Hashtable args = new Hashtable();
            args["reason"] = reason;
            Dispatch(SFSEvent.CONNECTION_LOST, args);
        }
        #endregion

        #region Incoming messages
        private void Handle(string command, SFSObject p)
        {
            Hashtable args = new Hashtable();
            // Only the commands below are understood, and any other command raises no event.
            // Events the client library also raises, such as LOGOUT and the buddy list events,
            // never occur here.
            switch (command)
            {
                case "login":
                {
                    CurrentZone = p.GetUtfString("zone");
                    ISFSObject me = p.GetSFSObject("user");
                    SFSUser myself = new SFSUser(me.GetInt("id"), me.GetUtfString("name"), true);
                    MySelf = myself;
                    ReadUser(me);
                    ISFSArray rooms = p.GetSFSArray("rooms");
                    for (int i = 0; i < rooms.Count; i++)
                    {
                        ReadRoom(rooms.GetSFSObject(i));
                    }
                    args["user"] = MySelf;
                    args["zone"] = CurrentZone;
                    args["data"] = p.GetSFSObject("data") ?? new SFSObject();
                    Dispatch(SFSEvent.LOGIN, args);
                    break;
                }
                case "loginError":
                case "roomJoinError":
                case "roomCreateError":
                    args["errorMessage"] = p.GetUtfString("msg");
                    args["errorCode"] = p.GetShort("code");
                    Dispatch(command == "loginError" ? SFSEvent.LOGIN_ERROR : command == "roomJoinError" ? SFSEvent.ROOM_JOIN_ERROR : SFSEvent.ROOM_CREATION_ERROR, args);
                    break;
                case "roomJoin":
                {
                    SFSRoom room = ReadRoom(p.GetSFSObject("room"));
                    room.IsJoined = true;
                    LastJoinedRoom = room;
                    args["room"] = room;
                    Dispatch(SFSEvent.ROOM_JOIN, args);
                    break;
                }
                case "roomAdd":
                    args["room"] = ReadRoom(p.GetSFSObject("room"));
                    Dispatch(SFSEvent.ROOM_ADD, args);
                    break;
                case "roomRemove":
                {
                    Room room = roomManager.GetRoomById(p.GetInt("r"));
                    if (room == null)
                    {
                        break;
                    }
                    roomManager.RemoveRoom(room);
                    args["room"] = room;
                    Dispatch(SFSEvent.ROOM_REMOVE, args);
                    break;
                }
                case "userCount":
                {
                    Room room = roomManager.GetRoomById(p.GetInt("r"));
                    if (room == null)
                    {
                        break;
                    }
                    room.UserCount = p.GetInt("u");
                    room.SpectatorCount = p.GetInt("s");
                    args["room"] = room;
                    args["uCount"] = p.GetInt("u");
                    args["sCount"] = p.GetInt("s");
                    Dispatch(SFSEvent.USER_COUNT_CHANGE, args);
                    break;
                }
                case "userEnter":
                {
                    SFSRoom room = (SFSRoom)roomManager.GetRoomById(p.GetInt("r"));
                    User user = ReadUser(p.GetSFSObject("user"));
                    if (room == null)
                    {
                        break;
                    }
                    room.AddUser(user);
                    args["user"] = user;
                    args["room"] = room;
                    Dispatch(SFSEvent.USER_ENTER_ROOM, args);
                    break;
                }
                case "userExit":
                {
                    SFSRoom room = (SFSRoom)roomManager.GetRoomById(p.GetInt("r"));
                    User user = userManager.GetUserById(p.GetInt("u"));
                    if (room == null || user == null)
                    {
                        break;
                    }
                    room.RemoveUser(user);
                    if (user.IsItMe)
                    {
                        room.UserCount = room.UserList.Count;
                        room.IsJoined = false;
                        room.ClearUsers();
                        if (LastJoinedRoom != null && LastJoinedRoom.Id == room.Id)
                        {
                            List<Room> joined = roomManager.GetJoinedRooms();
                            LastJoinedRoom = joined.Count > 0 ? joined[joined.Count - 1] : null;
                        }
                    }
                    args["user"] = user;
                    args["room"] = room;
                    Dispatch(SFSEvent.USER_EXIT_ROOM, args);
                    break;
                }
                case "roomFind":
                {
                    List<Room> found = new List<Room>();
                    ISFSArray rooms = p.GetSFSArray("rooms");
                    for (int i = 0; i < rooms.Count; i++)
                    {
                        found.Add(ReadRoom(rooms.GetSFSObject(i)));
                    }
                    args["rooms"] = found;
                    Dispatch(SFSEvent.ROOM_FIND_RESULT, args);
                    break;
                }
                case "userFind":
                {
                    List<User> found = new List<User>();
                    ISFSArray users = p.GetSFSArray("users");
                    for (int i = 0; i < users.Count; i++)
                    {
                        found.Add(ReadUser(users.GetSFSObject(i)));
                    }
                    args["users"] = found;
                    Dispatch(SFSEvent.USER_FIND_RESULT, args);
                    break;
                }
                case "ext":
                {
                    args["cmd"] = p.GetUtfString("cmd");
                    args["params"] = p.GetSFSObject("params");
                    int roomId = p.GetInt("r");
                    args["sourceRoom"] = roomId;
                    Room room = roomManager.GetRoomById(roomId);
                    if (room != null)
                    {
                        args["room"] = room;
                    }
                    Dispatch(SFSEvent.EXTENSION_RESPONSE, args);
                    break;
                }
                case "pubMsg":
                {
                    Room room = roomManager.GetRoomById(p.GetInt("r"));
                    args["room"] = room;
                    args["sender"] = userManager.GetUserById(p.GetInt("sender"));
                    args["message"] = p.GetUtfString("m");
                    if (p.ContainsKey("params"))
                    {
                        args["data"] = p.GetSFSObject("params");
                    }
                    Dispatch(SFSEvent.PUBLIC_MESSAGE, args);
                    break;
                }
                case "privMsg":
                    args["sender"] = ReadUser(p.GetSFSObject("sender"));
                    args["message"] = p.GetUtfString("m");
                    if (p.ContainsKey("params"))
                    {
                        args["data"] = p.GetSFSObject("params");
                    }
                    Dispatch(SFSEvent.PRIVATE_MESSAGE, args);
                    break;
                case "userVars":
                    args["user"] = ReadUser(p.GetSFSObject("user"));
                    args["changedVars"] = new List<string>(p.GetUtfStringArray("changed"));
                    Dispatch(SFSEvent.USER_VARIABLES_UPDATE, args);
                    break;
                case "roomVars":
                {
                    SFSRoom room = (SFSRoom)roomManager.GetRoomById(p.GetInt("r"));
                    if (room == null)
                    {
                        break;
                    }
                    ISFSArray vars = p.GetSFSArray("vars");
                    for (int i = 0; i < vars.Count; i++)
                    {
                        room.SetVariable((RoomVariable)ObjectToVariable(vars.GetSFSObject(i), true));
                    }
                    args["room"] = room;
                    args["changedVars"] = new List<string>(p.GetUtfStringArray("changed"));
                    Dispatch(SFSEvent.ROOM_VARIABLES_UPDATE, args);
                    break;
                }
                case "invitation":
                {
                    SFSInvitation invitation = new SFSInvitation(ReadUser(p.GetSFSObject("inviter")), MySelf, p.GetInt("secs"), p.GetSFSObject("params"));
                    invitation.Id = p.GetInt("id");
                    args["invitation"] = invitation;
                    Dispatch(SFSEvent.INVITATION, args);
                    break;
                }
            }
        }

        /// <summary>
        /// {id, name, priv, vars}: the one SFSUser per id, its variables refreshed.
        /// </summary>
        private User ReadUser(ISFSObject obj)
        {
            int id = obj.GetInt("id");
            SFSUser user = (SFSUser)userManager.GetUserById(id);
            if (user == null)
            {
                user = MySelf != null && MySelf.Id == id ? (SFSUser)MySelf : new SFSUser(id, obj.GetUtfString("name"), false);
                userManager.AddUser(user);
            }
            user.PrivilegeId = obj.GetInt("priv");
            ISFSArray vars = obj.GetSFSArray("vars");
            for (int i = 0; i < vars.Count; i++)
            {
                user.SetVariable((UserVariable)ObjectToVariable(vars.GetSFSObject(i), false));
            }
            return user;
        }

        /// <summary>
        /// {id, name, group, game, hidden, pwd, max, maxSpec, uc, sc, vars[, users]}: the one SFSRoom
        /// per id in the room manager, refreshed.
        /// </summary>
        private SFSRoom ReadRoom(ISFSObject obj)
        {
            int id = obj.GetInt("id");
            SFSRoom room = (SFSRoom)roomManager.GetRoomById(id);
            if (room == null)
            {
                room = new SFSRoom(id, obj.GetUtfString("name"), obj.GetUtfString("group"));
                roomManager.AddRoom(room);
            }
            room.Name = obj.GetUtfString("name");
            room.IsGame = obj.GetBool("game");
            room.IsHidden = obj.GetBool("hidden");
            room.IsPasswordProtected = obj.GetBool("pwd");
            room.MaxUsers = obj.GetInt("max");
            room.MaxSpectators = obj.GetInt("maxSpec");
            room.UserCount = obj.GetInt("uc");
            room.SpectatorCount = obj.GetInt("sc");
            ISFSArray vars = obj.GetSFSArray("vars");
            foreach (RoomVariable old in room.GetVariables())
            {
                room.SetVariable(new SFSRoomVariable(old.Name, null));
            }
            for (int i = 0; i < vars.Count; i++)
            {
                room.SetVariable((RoomVariable)ObjectToVariable(vars.GetSFSObject(i), true));
            }
            if (obj.ContainsKey("users"))
            {
                room.ClearUsers();
                ISFSArray users = obj.GetSFSArray("users");
                for (int i = 0; i < users.Count; i++)
                {
                    room.AddUser(ReadUser(users.GetSFSObject(i)));
                }
            }
            return room;
        }

        /// <summary>
        /// A variable on the wire: {n: name, v: typed value, p: private, s: persistent}.
        /// </summary>
        internal static SFSObject VariableToObject(Variable variable, bool isPrivate, bool isPersistent)
        {
            SFSObject obj = new SFSObject();
            obj.PutUtfString("n", variable.Name);
            object value = variable.Value;
            switch (variable.Type)
            {
                case VariableType.BOOL: obj.PutBool("v", (bool)value); break;
                case VariableType.INT: obj.PutInt("v", (int)value); break;
                case VariableType.DOUBLE: obj.PutDouble("v", (double)value); break;
                case VariableType.STRING: obj.PutUtfString("v", (string)value); break;
                case VariableType.OBJECT: obj.PutSFSObject("v", (ISFSObject)value); break;
                case VariableType.ARRAY: obj.PutSFSArray("v", (ISFSArray)value); break;
                default: obj.PutNull("v"); break;
            }
            obj.PutBool("p", isPrivate);
            obj.PutBool("s", isPersistent);
            return obj;
        }

        private static Variable ObjectToVariable(ISFSObject obj, bool roomVariable)
        {
            SFSDataWrapper data = obj.GetData("v");
            object value = data == null ? null : data.Data;
            if (roomVariable)
            {
                SFSRoomVariable variable = new SFSRoomVariable(obj.GetUtfString("n"), value);
                variable.IsPrivate = obj.GetBool("p");
                variable.IsPersistent = obj.GetBool("s");
                return variable;
            }
            SFSUserVariable userVariable = new SFSUserVariable(obj.GetUtfString("n"), value);
            userVariable.IsPrivate = obj.GetBool("p");
            return userVariable;
        }
        #endregion
    }
}
