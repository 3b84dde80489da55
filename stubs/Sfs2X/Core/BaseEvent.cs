// Stands in for the SmartFoxServer 2X client API (Sfs2X.Core): events and their listeners.
using System.Collections;

namespace Sfs2X.Core
{
    public delegate void EventListenerDelegate(BaseEvent evt);

    public class BaseEvent
    {
        protected string type;
        protected IDictionary arguments;
        protected object target;

        public BaseEvent(string type) : this(type, null)
        {
        }

        public BaseEvent(string type, IDictionary args)
        {
            this.type = type;
            this.arguments = args ?? new Hashtable();
        }

        public string Type
        {
            get { return type; }
            set { type = value; }
        }

        public IDictionary Params
        {
            get { return arguments; }
            set { arguments = value; }
        }

        public object Target
        {
            get { return target; }
            set { target = value; }
        }

        public override string ToString()
        {
            return type + " [" + (target == null ? "null" : target.ToString()) + "]";
        }
    }

    public class SFSEvent : BaseEvent
    {
        /// <summary>
        /// Only some of the library's event names are defined here; the real SFSEvent declares
        /// more, such as those for admin and moderator messages, so code built on this stub cannot
        /// name or listen for those.
        /// </summary>
        public const string CONNECTION = "connection";
        public const string CONNECTION_LOST = "connectionLost";
        public const string LOGIN = "login";
        public const string LOGIN_ERROR = "loginError";
        public const string LOGOUT = "logout";
        public const string ROOM_JOIN = "roomJoin";
        public const string ROOM_JOIN_ERROR = "roomJoinError";
        public const string ROOM_ADD = "roomAdd";
        public const string ROOM_REMOVE = "roomRemove";
        public const string ROOM_CREATION_ERROR = "roomCreationError";
        public const string ROOM_FIND_RESULT = "roomFindResult";
        public const string USER_FIND_RESULT = "userFindResult";
        public const string USER_ENTER_ROOM = "userEnterRoom";
        public const string USER_EXIT_ROOM = "userExitRoom";
        public const string USER_COUNT_CHANGE = "userCountChange";
        public const string USER_VARIABLES_UPDATE = "userVariablesUpdate";
        public const string ROOM_VARIABLES_UPDATE = "roomVariablesUpdate";
        public const string PUBLIC_MESSAGE = "publicMessage";
        public const string PRIVATE_MESSAGE = "privateMessage";
        public const string EXTENSION_RESPONSE = "extensionResponse";
        public const string INVITATION = "invitation";
        public const string INVITATION_REPLY = "invitationReply";
        public const string INVITATION_REPLY_ERROR = "invitationReplyError";

        public SFSEvent(string type) : base(type)
        {
        }

        public SFSEvent(string type, IDictionary args) : base(type, args)
        {
        }
    }
}
