// Stands in for the SmartFoxServer 2X client API (Sfs2X.Requests): the requests the client sends.
// Each builds one wire message (command + typed SFSObject) for the server stand-in.
using System.Collections.Generic;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Match;
using Sfs2X.Entities.Variables;

namespace Sfs2X.Requests
{
    public interface IRequest
    {
    }

    /// <summary>
    /// No request here is validated before it is built, so bad input is sent as it is or throws
    /// from Build. The client library validates every request first and reports an
    /// SFSValidationError instead of sending it.
    /// </summary>
    public abstract class BaseRequest : IRequest
    {
        internal abstract string Command { get; }

        internal abstract SFSObject Build(SmartFox sfs);

        internal static int RoomIdToLeave(SmartFox sfs, int? roomIdToLeave)
        {
            // null leaves the last joined room; a negative id leaves none.
            if (roomIdToLeave.HasValue)
            {
                return roomIdToLeave.Value;
            }
            return sfs.LastJoinedRoom != null ? sfs.LastJoinedRoom.Id : -1;
        }
    }

    public class LoginRequest : BaseRequest
    {
        private readonly string userName;
        private readonly string password;
        private readonly string zoneName;
        private readonly ISFSObject parameters;

        public LoginRequest(string userName, string password = "", string zoneName = null, ISFSObject parameters = null)
        {
            this.userName = userName;
            this.password = password;
            this.zoneName = zoneName;
            this.parameters = parameters;
        }

        internal override string Command { get { return "login"; } }

        /// <summary>
        /// Nothing here rejects an already logged-in client or a zone name that stays empty. The
        /// client library refuses both at validation, after first falling back to the config's zone
        /// as this code does.
        /// </summary>
        internal override SFSObject Build(SmartFox sfs)
        {
            SFSObject obj = new SFSObject();
            obj.PutUtfString("u", userName ?? "");
            obj.PutUtfString("p", password ?? "");
            obj.PutUtfString("z", zoneName ?? (sfs.Config != null ? sfs.Config.Zone : null) ?? "");
            obj.PutSFSObject("params", parameters ?? new SFSObject());
            return obj;
        }
    }

    public class JoinRoomRequest : BaseRequest
    {
        private readonly object id;
        private readonly string pass;
        private readonly int? roomIdToLeave;
        private readonly bool asSpect;

        public JoinRoomRequest(object id, string pass = null, int? roomIdToLeave = null, bool asSpect = false)
        {
            this.id = id is Room ? ((Room)id).Id : id;
            this.pass = pass;
            this.roomIdToLeave = roomIdToLeave;
            this.asSpect = asSpect;
        }

        internal override string Command { get { return "join"; } }

        internal override SFSObject Build(SmartFox sfs)
        {
            SFSObject obj = new SFSObject();
            if (id is int)
            {
                obj.PutInt("id", (int)id);
            }
            else
            {
                obj.PutUtfString("name", (string)id);
            }
            obj.PutUtfString("pw", pass ?? "");
            obj.PutInt("lv", RoomIdToLeave(sfs, roomIdToLeave));
            obj.PutBool("spec", asSpect);
            return obj;
        }
    }

    public class LeaveRoomRequest : BaseRequest
    {
        private readonly Room room;

        public LeaveRoomRequest(Room theRoom = null)
        {
            room = theRoom;
        }

        internal override string Command { get { return "leave"; } }

        internal override SFSObject Build(SmartFox sfs)
        {
            Room target = room ?? sfs.LastJoinedRoom;
            SFSObject obj = new SFSObject();
            obj.PutInt("r", target != null ? target.Id : -1);
            return obj;
        }
    }

    public class RoomExtension
    {
        public RoomExtension(string id, string className)
        {
            Id = id;
            ClassName = className;
            PropertiesFile = "";
        }

        public string Id { get; private set; }
        public string ClassName { get; private set; }
        public string PropertiesFile { get; set; }
    }

    /// <summary>
    /// Only part of the library's room settings is imitated; options such as Permissions and Events
    /// are not available here.
    /// </summary>
    public class RoomSettings
    {
        public RoomSettings(string name)
        {
            Name = name;
            Password = "";
            GroupId = "default";
            IsGame = false;
            MaxUsers = 10;
            MaxSpectators = 0;
            MaxVariables = 5;
            Variables = new List<RoomVariable>();
        }

        public string Name { get; set; }
        public string Password { get; set; }
        public string GroupId { get; set; }
        public bool IsGame { get; set; }
        public short MaxUsers { get; set; }
        public short MaxSpectators { get; set; }
        public short MaxVariables { get; set; }
        public List<RoomVariable> Variables { get; set; }
        public RoomExtension Extension { get; set; }
    }

    public class CreateRoomRequest : BaseRequest
    {
        private readonly RoomSettings settings;
        private readonly bool autoJoin;
        private readonly Room roomToLeave;

        public CreateRoomRequest(RoomSettings settings, bool autoJoin = false, Room roomToLeave = null)
        {
            this.settings = settings;
            this.autoJoin = autoJoin;
            this.roomToLeave = roomToLeave;
        }

        internal override string Command { get { return "createRoom"; } }

        /// <summary>
        /// MaxVariables and the extension's PropertiesFile are never put into the message here,
        /// although the client library sends both when it creates a room.
        /// </summary>
        internal override SFSObject Build(SmartFox sfs)
        {
            SFSObject obj = new SFSObject();
            obj.PutUtfString("name", settings.Name);
            obj.PutUtfString("group", settings.GroupId ?? "default");
            obj.PutUtfString("pw", settings.Password ?? "");
            obj.PutBool("game", settings.IsGame);
            obj.PutInt("max", settings.MaxUsers);
            obj.PutInt("maxSpec", settings.MaxSpectators);
            SFSArray vars = new SFSArray();
            if (settings.Variables != null)
            {
                foreach (RoomVariable variable in settings.Variables)
                {
                    vars.AddSFSObject(SmartFox.VariableToObject(variable, variable.IsPrivate, variable.IsPersistent));
                }
            }
            obj.PutSFSArray("vars", vars);
            if (settings.Extension != null)
            {
                obj.PutUtfString("extId", settings.Extension.Id ?? "");
                obj.PutUtfString("extClass", settings.Extension.ClassName ?? "");
            }
            obj.PutBool("auto", autoJoin);
            obj.PutInt("lv", roomToLeave != null ? roomToLeave.Id : RoomIdToLeave(sfs, null));
            return obj;
        }
    }

    public class FindRoomsRequest : BaseRequest
    {
        private readonly MatchExpression expr;
        private readonly string groupId;
        private readonly int limit;

        public FindRoomsRequest(MatchExpression expr, string groupId = null, int limit = 0)
        {
            this.expr = expr;
            this.groupId = groupId;
            this.limit = limit;
        }

        internal override string Command { get { return "findRooms"; } }

        internal override SFSObject Build(SmartFox sfs)
        {
            SFSObject obj = new SFSObject();
            obj.PutSFSArray("expr", expr.ToSFSArray());
            if (groupId != null)
            {
                obj.PutUtfString("group", groupId);
            }
            obj.PutInt("limit", limit);
            return obj;
        }
    }

    public class FindUsersRequest : BaseRequest
    {
        private readonly MatchExpression expr;
        private readonly object target;
        private readonly int limit;

        public FindUsersRequest(MatchExpression expr) : this(expr, (string)null, 0)
        {
        }

        public FindUsersRequest(MatchExpression expr, string target, int limit = 0)
        {
            this.expr = expr;
            this.target = target;
            this.limit = limit;
        }

        public FindUsersRequest(MatchExpression expr, Room target, int limit = 0)
        {
            this.expr = expr;
            this.target = target;
            this.limit = limit;
        }

        internal override string Command { get { return "findUsers"; } }

        internal override SFSObject Build(SmartFox sfs)
        {
            SFSObject obj = new SFSObject();
            obj.PutSFSArray("expr", expr.ToSFSArray());
            if (target is Room)
            {
                obj.PutInt("room", ((Room)target).Id);
            }
            else if (target is string)
            {
                obj.PutUtfString("group", (string)target);
            }
            obj.PutInt("limit", limit);
            return obj;
        }
    }

    public class PublicMessageRequest : BaseRequest
    {
        private readonly string message;
        private readonly ISFSObject parameters;
        private readonly Room room;

        public PublicMessageRequest(string message, ISFSObject parameters = null, Room targetRoom = null)
        {
            this.message = message;
            this.parameters = parameters;
            this.room = targetRoom;
        }

        internal override string Command { get { return "pubMsg"; } }

        internal override SFSObject Build(SmartFox sfs)
        {
            Room target = room ?? sfs.LastJoinedRoom;
            SFSObject obj = new SFSObject();
            obj.PutInt("r", target != null ? target.Id : -1);
            obj.PutUtfString("m", message ?? "");
            if (parameters != null)
            {
                obj.PutSFSObject("params", parameters);
            }
            return obj;
        }
    }

    public class PrivateMessageRequest : BaseRequest
    {
        private readonly string message;
        private readonly int recipientId;
        private readonly ISFSObject parameters;

        public PrivateMessageRequest(string message, int recipientId, ISFSObject parameters = null)
        {
            this.message = message;
            this.recipientId = recipientId;
            this.parameters = parameters;
        }

        internal override string Command { get { return "privMsg"; } }

        internal override SFSObject Build(SmartFox sfs)
        {
            SFSObject obj = new SFSObject();
            obj.PutInt("to", recipientId);
            obj.PutUtfString("m", message ?? "");
            if (parameters != null)
            {
                obj.PutSFSObject("params", parameters);
            }
            return obj;
        }
    }

    public class ExtensionRequest : BaseRequest
    {
        private readonly string extCmd;
        private readonly ISFSObject parameters;
        private readonly Room room;

        /// <summary>
        /// useUDP is ignored and every request travels over the one TCP connection, whereas the
        /// client library sends the request over UDP when it is true.
        /// </summary>
        public ExtensionRequest(string extCmd, ISFSObject parameters = null, Room room = null, bool useUDP = false)
        {
            this.extCmd = extCmd;
            this.parameters = parameters;
            this.room = room;
        }

        internal override string Command { get { return "ext"; } }

        internal override SFSObject Build(SmartFox sfs)
        {
            SFSObject obj = new SFSObject();
            obj.PutUtfString("cmd", extCmd);
            obj.PutSFSObject("params", parameters ?? new SFSObject());
            obj.PutInt("r", room != null ? room.Id : -1);
            return obj;
        }
    }
}
