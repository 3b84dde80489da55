// Stands in for the SmartFoxServer 2X client API (Sfs2X.Entities.Variables): Room and User Variables.
using Sfs2X.Entities.Data;

namespace Sfs2X.Entities.Variables
{
    public enum VariableType
    {
        NULL = 0,
        BOOL = 1,
        INT = 2,
        DOUBLE = 3,
        STRING = 4,
        OBJECT = 5,
        ARRAY = 6
    }

    public interface Variable
    {
        string Name { get; }
        VariableType Type { get; }
        object Value { get; }
        bool GetBoolValue();
        int GetIntValue();
        double GetDoubleValue();
        string GetStringValue();
        ISFSObject GetSFSObjectValue();
        ISFSArray GetSFSArrayValue();
        bool IsNull();
    }

    public interface RoomVariable : Variable
    {
        bool IsPrivate { get; set; }
        bool IsPersistent { get; set; }
    }

    public interface UserVariable : Variable
    {
        bool IsPrivate { get; set; }
    }

    public class BaseVariable : Variable
    {
        protected string name;
        protected VariableType type;
        protected object val;

        public BaseVariable(string name, object val)
        {
            this.name = name;
            this.val = val;
            if (val == null) type = VariableType.NULL;
            else if (val is bool) type = VariableType.BOOL;
            else if (val is int) type = VariableType.INT;
            else if (val is double) type = VariableType.DOUBLE;
            else if (val is string) type = VariableType.STRING;
            else if (val is ISFSObject) type = VariableType.OBJECT;
            else if (val is ISFSArray) type = VariableType.ARRAY;
            else throw new System.ArgumentException("Unsupported variable value type: " + val.GetType().Name);
        }

        public string Name { get { return name; } }
        public VariableType Type { get { return type; } }
        public object Value { get { return val; } }

        public bool GetBoolValue() { return val == null ? false : (bool)val; }
        public int GetIntValue() { return val == null ? 0 : (int)val; }
        public double GetDoubleValue() { return val == null ? 0 : (double)val; }
        public string GetStringValue() { return (string)val; }
        public ISFSObject GetSFSObjectValue() { return (ISFSObject)val; }
        public ISFSArray GetSFSArrayValue() { return (ISFSArray)val; }
        public bool IsNull() { return type == VariableType.NULL; }

        public override string ToString()
        {
            return "[Var: " + name + ", type: " + type + ", value: " + val + "]";
        }
    }

    public class SFSRoomVariable : BaseVariable, RoomVariable
    {
        public SFSRoomVariable(string name, object val) : base(name, val)
        {
        }

        public bool IsPrivate { get; set; }
        public bool IsPersistent { get; set; }
    }

    public class SFSUserVariable : BaseVariable, UserVariable
    {
        public SFSUserVariable(string name, object val) : base(name, val)
        {
        }

        public bool IsPrivate { get; set; }
    }
}
