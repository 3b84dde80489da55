// Stands in for the SmartFoxServer 2X client API (Sfs2X.Entities.Data): the typed value holder.
// Shared with the server stand-in (compiled there with SFS_SERVER, in its own namespace).
#if SFS_SERVER
namespace Server.Sfs.Data
#else
namespace Sfs2X.Entities.Data
#endif
{
    public enum SFSDataType
    {
        NULL = 0,
        BOOL = 1,
        BYTE = 2,
        SHORT = 3,
        INT = 4,
        LONG = 5,
        FLOAT = 6,
        DOUBLE = 7,
        UTF_STRING = 8,
        BOOL_ARRAY = 9,
        BYTE_ARRAY = 10,
        SHORT_ARRAY = 11,
        INT_ARRAY = 12,
        LONG_ARRAY = 13,
        FLOAT_ARRAY = 14,
        DOUBLE_ARRAY = 15,
        UTF_STRING_ARRAY = 16,
        SFS_ARRAY = 17,
        SFS_OBJECT = 18,
        CLASS = 19,
        TEXT = 20
    }

    public class SFSDataWrapper
    {
        private readonly int type;
        private readonly object data;

        public SFSDataWrapper(int type, object data)
        {
            // A null reference value is stored as NULL, whatever type it was put with.
            this.type = data == null ? (int)SFSDataType.NULL : type;
            this.data = data;
        }

        public SFSDataWrapper(SFSDataType type, object data) : this((int)type, data)
        {
        }

        public int Type
        {
            get { return type; }
        }

        public object Data
        {
            get { return data; }
        }
    }
}
