// Stands in for the SmartFoxServer 2X client API (Sfs2X.Entities.Match): match expressions for
// FindRoomsRequest / FindUsersRequest. A variable name may reach into an SFSObject variable with dot
// syntax ("roomDetails.roomBet"); the server stand-in evaluates the chain from the first link.
using System;
using Sfs2X.Entities.Data;

namespace Sfs2X.Entities.Match
{
    public interface IMatcher
    {
        string Symbol { get; }
        int Type { get; }
    }

    public class BoolMatch : IMatcher
    {
        public static readonly BoolMatch EQUALS = new BoolMatch("==");
        public static readonly BoolMatch NOT_EQUALS = new BoolMatch("!=");

        private readonly string symbol;

        protected BoolMatch(string symbol)
        {
            this.symbol = symbol;
        }

        public string Symbol { get { return symbol; } }
        public int Type { get { return 0; } }
    }

    public class NumberMatch : IMatcher
    {
        public static readonly NumberMatch EQUALS = new NumberMatch("==");
        public static readonly NumberMatch NOT_EQUALS = new NumberMatch("!=");
        public static readonly NumberMatch GREATER_THAN = new NumberMatch(">");
        public static readonly NumberMatch GREATER_THAN_OR_EQUAL_TO = new NumberMatch(">=");
        public static readonly NumberMatch LESS_THAN = new NumberMatch("<");
        public static readonly NumberMatch LESS_THAN_OR_EQUAL_TO = new NumberMatch("<=");

        private readonly string symbol;

        protected NumberMatch(string symbol)
        {
            this.symbol = symbol;
        }

        public string Symbol { get { return symbol; } }
        public int Type { get { return 1; } }
    }

    public class StringMatch : IMatcher
    {
        public static readonly StringMatch EQUALS = new StringMatch("==");
        public static readonly StringMatch NOT_EQUALS = new StringMatch("!=");
        public static readonly StringMatch CONTAINS = new StringMatch("contains");
        public static readonly StringMatch STARTS_WITH = new StringMatch("startsWith");
        public static readonly StringMatch ENDS_WITH = new StringMatch("endsWith");

        private readonly string symbol;

        protected StringMatch(string symbol)
        {
            this.symbol = symbol;
        }

        public string Symbol { get { return symbol; } }
        public int Type { get { return 2; } }
    }

    public class LogicOperator
    {
        public static readonly LogicOperator AND = new LogicOperator("AND");
        public static readonly LogicOperator OR = new LogicOperator("OR");

        private readonly string id;

        public LogicOperator(string id)
        {
            this.id = id;
        }

        public string Id { get { return id; } }
    }

    public class RoomProperties
    {
        public const string NAME = "${N}";
        public const string GROUP_ID = "${G}";
        public const string MAX_USERS = "${MXU}";
        public const string MAX_SPECTATORS = "${MXS}";
        public const string USER_COUNT = "${UC}";
        public const string SPECTATOR_COUNT = "${SC}";
        public const string IS_GAME = "${ISG}";
        public const string IS_PRIVATE = "${ISP}";
        public const string HAS_FREE_PLAYER_SLOTS = "${HFP}";
        public const string IS_TYPE_SFSGAME = "${IST}";
    }

    public class UserProperties
    {
        public const string NAME = "${N}";
        public const string IS_PLAYER = "${ISP}";
        public const string IS_SPECTATOR = "${ISS}";
        public const string IS_NPC = "${ISN}";
        public const string PRIVILEGE_ID = "${PRID}";
        public const string IS_IN_ANY_ROOM = "${IAR}";
    }

    public class MatchExpression
    {
        private readonly string varName;
        private readonly IMatcher condition;
        private readonly object value;
        private LogicOperator logicOp;
        private MatchExpression parent;
        private MatchExpression next;

        public MatchExpression(string varName, IMatcher condition, object value)
        {
            this.varName = varName;
            this.condition = condition;
            this.value = value;
        }

        public string VarName { get { return varName; } }
        public IMatcher Condition { get { return condition; } }
        public object Value { get { return value; } }
        public LogicOperator LogicOp { get { return logicOp; } }
        public MatchExpression Next { get { return next; } }

        /// <summary>
        /// Chains a new link and returns it (as the real API does); requests rewind to the first link.
        /// </summary>
        public MatchExpression And(string varName, IMatcher condition, object value)
        {
            return Chain(varName, condition, value, LogicOperator.AND);
        }

        public MatchExpression Or(string varName, IMatcher condition, object value)
        {
            return Chain(varName, condition, value, LogicOperator.OR);
        }

        private MatchExpression Chain(string name, IMatcher cond, object val, LogicOperator op)
        {
            next = new MatchExpression(name, cond, val);
            next.logicOp = op;
            next.parent = this;
            return next;
        }

        public bool HasNext()
        {
            return next != null;
        }

        public MatchExpression Rewind()
        {
            MatchExpression current = this;
            while (current.parent != null)
            {
                current = current.parent;
            }
            return current;
        }

        /// <summary>
        /// The whole chain, first link first: {v: name, t: matcher type (0 bool, 1 number, 2 string),
        /// s: symbol, x: value, o: "AND"/"OR" joining it to the previous link}.
        /// </summary>
        public ISFSArray ToSFSArray()
        {
            SFSArray arr = new SFSArray();
            for (MatchExpression current = Rewind(); current != null; current = current.next)
            {
                SFSObject link = new SFSObject();
                link.PutUtfString("v", current.varName);
                link.PutInt("t", current.condition.Type);
                link.PutUtfString("s", current.condition.Symbol);
                if (current.value is bool)
                {
                    link.PutBool("x", (bool)current.value);
                }
                else if (current.value is string)
                {
                    link.PutUtfString("x", (string)current.value);
                }
                else
                {
                    link.PutDouble("x", Convert.ToDouble(current.value));
                }
                if (current.logicOp != null)
                {
                    link.PutUtfString("o", current.logicOp.Id);
                }
                arr.AddSFSObject(link);
            }
            return arr;
        }

        public override string ToString()
        {
            string text = "";
            for (MatchExpression current = Rewind(); current != null; current = current.next)
            {
                text += (current.logicOp != null ? " " + current.logicOp.Id + " " : "") + "(" + current.varName + " " + current.condition.Symbol + " " + current.value + ")";
            }
            return text;
        }
    }
}
