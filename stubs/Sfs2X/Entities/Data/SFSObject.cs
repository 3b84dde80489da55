// Stands in for the SmartFoxServer 2X client API (Sfs2X.Entities.Data): ISFSObject / SFSObject.
// A missing key reads as the type's default (0, false, null); a value of another type throws
// InvalidCastException (GetInt on a Long, GetUtfString on an Int, ...), as in the real library.
// Shared with the server stand-in (compiled there with SFS_SERVER, in its own namespace).
using System.Collections.Generic;
using System.Linq;
using System.Text;

#if SFS_SERVER
namespace Server.Sfs.Data
#else
namespace Sfs2X.Entities.Data
#endif
{
    public interface ISFSObject
    {
        bool IsNull(string key);
        bool ContainsKey(string key);
        void RemoveElement(string key);
        string[] GetKeys();
        int Size();
        string GetDump();
        string GetDump(bool format);
        SFSDataWrapper GetData(string key);

        bool GetBool(string key);
        byte GetByte(string key);
        short GetShort(string key);
        int GetInt(string key);
        long GetLong(string key);
        float GetFloat(string key);
        double GetDouble(string key);
        string GetUtfString(string key);
        string GetText(string key);
        bool[] GetBoolArray(string key);
        short[] GetShortArray(string key);
        int[] GetIntArray(string key);
        long[] GetLongArray(string key);
        float[] GetFloatArray(string key);
        double[] GetDoubleArray(string key);
        string[] GetUtfStringArray(string key);
        ISFSArray GetSFSArray(string key);
        ISFSObject GetSFSObject(string key);

        void PutNull(string key);
        void PutBool(string key, bool val);
        void PutByte(string key, byte val);
        void PutShort(string key, short val);
        void PutInt(string key, int val);
        void PutLong(string key, long val);
        void PutFloat(string key, float val);
        void PutDouble(string key, double val);
        void PutUtfString(string key, string val);
        void PutText(string key, string val);
        void PutBoolArray(string key, bool[] val);
        void PutShortArray(string key, short[] val);
        void PutIntArray(string key, int[] val);
        void PutLongArray(string key, long[] val);
        void PutFloatArray(string key, float[] val);
        void PutDoubleArray(string key, double[] val);
        void PutUtfStringArray(string key, string[] val);
        void PutSFSArray(string key, ISFSArray val);
        void PutSFSObject(string key, ISFSObject val);
        void Put(string key, SFSDataWrapper val);
    }

    public class SFSObject : ISFSObject
    {
        private readonly Dictionary<string, SFSDataWrapper> dataHolder = new Dictionary<string, SFSDataWrapper>();

        public static SFSObject NewInstance()
        {
            return new SFSObject();
        }

        private T GetValue<T>(string key)
        {
            SFSDataWrapper wrapper;
            if (key == null || !dataHolder.TryGetValue(key, out wrapper) || wrapper.Data == null)
            {
                return default(T);
            }
            return (T)wrapper.Data;
        }

        public bool IsNull(string key)
        {
            SFSDataWrapper wrapper;
            return !dataHolder.TryGetValue(key, out wrapper) || wrapper.Type == (int)SFSDataType.NULL;
        }

        public bool ContainsKey(string key)
        {
            return key != null && dataHolder.ContainsKey(key);
        }

        public void RemoveElement(string key)
        {
            dataHolder.Remove(key);
        }

        public string[] GetKeys()
        {
            string[] keys = new string[dataHolder.Count];
            dataHolder.Keys.CopyTo(keys, 0);
            return keys;
        }

        public int Size()
        {
            return dataHolder.Count;
        }

        public SFSDataWrapper GetData(string key)
        {
            SFSDataWrapper wrapper;
            dataHolder.TryGetValue(key, out wrapper);
            return wrapper;
        }

        public string GetDump()
        {
            return GetDump(true);
        }

        public string GetDump(bool format)
        {
            StringBuilder sb = new StringBuilder();
            DumpTo(sb, format ? 1 : -1);
            return sb.ToString();
        }

        internal void DumpTo(StringBuilder sb, int indent)
        {
            DumpEntries(sb, indent, '{', '}', dataHolder.Select(pair => (pair.Key + ": ", pair.Value)));
        }

        /// <summary>The dump of an object's or an array's entries: "(type) label value", one a line
        /// when formatted (indent >= 0), else separated by "; ".</summary>
        internal static void DumpEntries(StringBuilder sb, int indent, char open, char close, IEnumerable<(string Label, SFSDataWrapper Value)> entries)
        {
            sb.Append(open);
            foreach (var entry in entries)
            {
                if (indent >= 0)
                {
                    sb.Append('\n').Append('\t', indent);
                }
                sb.Append('(').Append(((SFSDataType)entry.Value.Type).ToString().ToLowerInvariant()).Append(") ").Append(entry.Label);
                DumpValue(sb, entry.Value, indent);
                if (indent < 0)
                {
                    sb.Append("; ");
                }
            }
            if (indent >= 0)
            {
                sb.Append('\n').Append('\t', indent - 1);
            }
            sb.Append(close);
        }

        internal static void DumpValue(StringBuilder sb, SFSDataWrapper value, int indent)
        {
            if (value.Data is SFSObject obj)
            {
                obj.DumpTo(sb, indent >= 0 ? indent + 1 : -1);
            }
            else if (value.Data is SFSArray arr)
            {
                arr.DumpTo(sb, indent >= 0 ? indent + 1 : -1);
            }
            else if (value.Data is System.Array list)
            {
                sb.Append('[');
                for (int i = 0; i < list.Length; i++)
                {
                    sb.Append(i > 0 ? ", " : "").Append(list.GetValue(i));
                }
                sb.Append(']');
            }
            else
            {
                sb.Append(value.Data == null ? "null" : value.Data.ToString());
            }
        }

        public bool GetBool(string key) { return GetValue<bool>(key); }
        public byte GetByte(string key) { return GetValue<byte>(key); }
        public short GetShort(string key) { return GetValue<short>(key); }
        public int GetInt(string key) { return GetValue<int>(key); }
        public long GetLong(string key) { return GetValue<long>(key); }
        public float GetFloat(string key) { return GetValue<float>(key); }
        public double GetDouble(string key) { return GetValue<double>(key); }
        public string GetUtfString(string key) { return GetValue<string>(key); }
        public string GetText(string key) { return GetValue<string>(key); }
        public bool[] GetBoolArray(string key) { return GetValue<bool[]>(key); }
        public short[] GetShortArray(string key) { return GetValue<short[]>(key); }
        public int[] GetIntArray(string key) { return GetValue<int[]>(key); }
        public long[] GetLongArray(string key) { return GetValue<long[]>(key); }
        public float[] GetFloatArray(string key) { return GetValue<float[]>(key); }
        public double[] GetDoubleArray(string key) { return GetValue<double[]>(key); }
        public string[] GetUtfStringArray(string key) { return GetValue<string[]>(key); }
        public ISFSArray GetSFSArray(string key) { return GetValue<ISFSArray>(key); }
        public ISFSObject GetSFSObject(string key) { return GetValue<ISFSObject>(key); }

        public void PutNull(string key) { dataHolder[key] = new SFSDataWrapper(SFSDataType.NULL, null); }
        public void PutBool(string key, bool val) { dataHolder[key] = new SFSDataWrapper(SFSDataType.BOOL, val); }
        public void PutByte(string key, byte val) { dataHolder[key] = new SFSDataWrapper(SFSDataType.BYTE, val); }
        public void PutShort(string key, short val) { dataHolder[key] = new SFSDataWrapper(SFSDataType.SHORT, val); }
        public void PutInt(string key, int val) { dataHolder[key] = new SFSDataWrapper(SFSDataType.INT, val); }
        public void PutLong(string key, long val) { dataHolder[key] = new SFSDataWrapper(SFSDataType.LONG, val); }
        public void PutFloat(string key, float val) { dataHolder[key] = new SFSDataWrapper(SFSDataType.FLOAT, val); }
        public void PutDouble(string key, double val) { dataHolder[key] = new SFSDataWrapper(SFSDataType.DOUBLE, val); }
        public void PutUtfString(string key, string val) { dataHolder[key] = new SFSDataWrapper(SFSDataType.UTF_STRING, val); }
        public void PutText(string key, string val) { dataHolder[key] = new SFSDataWrapper(SFSDataType.TEXT, val); }
        public void PutBoolArray(string key, bool[] val) { dataHolder[key] = new SFSDataWrapper(SFSDataType.BOOL_ARRAY, val); }
        public void PutShortArray(string key, short[] val) { dataHolder[key] = new SFSDataWrapper(SFSDataType.SHORT_ARRAY, val); }
        public void PutIntArray(string key, int[] val) { dataHolder[key] = new SFSDataWrapper(SFSDataType.INT_ARRAY, val); }
        public void PutLongArray(string key, long[] val) { dataHolder[key] = new SFSDataWrapper(SFSDataType.LONG_ARRAY, val); }
        public void PutFloatArray(string key, float[] val) { dataHolder[key] = new SFSDataWrapper(SFSDataType.FLOAT_ARRAY, val); }
        public void PutDoubleArray(string key, double[] val) { dataHolder[key] = new SFSDataWrapper(SFSDataType.DOUBLE_ARRAY, val); }
        public void PutUtfStringArray(string key, string[] val) { dataHolder[key] = new SFSDataWrapper(SFSDataType.UTF_STRING_ARRAY, val); }
        public void PutSFSArray(string key, ISFSArray val) { dataHolder[key] = new SFSDataWrapper(SFSDataType.SFS_ARRAY, val); }
        public void PutSFSObject(string key, ISFSObject val) { dataHolder[key] = new SFSDataWrapper(SFSDataType.SFS_OBJECT, val); }
        public void Put(string key, SFSDataWrapper val) { dataHolder[key] = val; }
    }
}
