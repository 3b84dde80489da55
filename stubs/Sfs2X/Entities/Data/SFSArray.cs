// Stands in for the SmartFoxServer 2X client API (Sfs2X.Entities.Data): ISFSArray / SFSArray.
// Typed reads as in SFSObject: an index out of range throws, a value of another type throws
// InvalidCastException. Shared with the server stand-in (compiled there with SFS_SERVER).
using System.Collections.Generic;
using System.Linq;
using System.Text;

#if SFS_SERVER
namespace Server.Sfs.Data
#else
namespace Sfs2X.Entities.Data
#endif
{
    public interface ISFSArray
    {
        int Count { get; }
        int Size();
        bool IsNull(int index);
        bool Contains(object obj);
        object GetElementAt(int index);
        void RemoveElementAt(int index);
        SFSDataWrapper GetWrappedElementAt(int index);
        string GetDump();
        string GetDump(bool format);

        bool GetBool(int index);
        byte GetByte(int index);
        short GetShort(int index);
        int GetInt(int index);
        long GetLong(int index);
        float GetFloat(int index);
        double GetDouble(int index);
        string GetUtfString(int index);
        string GetText(int index);
        bool[] GetBoolArray(int index);
        short[] GetShortArray(int index);
        int[] GetIntArray(int index);
        long[] GetLongArray(int index);
        float[] GetFloatArray(int index);
        double[] GetDoubleArray(int index);
        string[] GetUtfStringArray(int index);
        ISFSArray GetSFSArray(int index);
        ISFSObject GetSFSObject(int index);

        void AddNull();
        void AddBool(bool val);
        void AddByte(byte val);
        void AddShort(short val);
        void AddInt(int val);
        void AddLong(long val);
        void AddFloat(float val);
        void AddDouble(double val);
        void AddUtfString(string val);
        void AddText(string val);
        void AddBoolArray(bool[] val);
        void AddShortArray(short[] val);
        void AddIntArray(int[] val);
        void AddLongArray(long[] val);
        void AddFloatArray(float[] val);
        void AddDoubleArray(double[] val);
        void AddUtfStringArray(string[] val);
        void AddSFSArray(ISFSArray val);
        void AddSFSObject(ISFSObject val);
        void Add(SFSDataWrapper val);
    }

    public class SFSArray : ISFSArray
    {
        private readonly List<SFSDataWrapper> dataHolder = new List<SFSDataWrapper>();

        public static SFSArray NewInstance()
        {
            return new SFSArray();
        }

        private T GetValue<T>(int index)
        {
            object data = dataHolder[index].Data;
            return data == null ? default(T) : (T)data;
        }

        public int Count
        {
            get { return dataHolder.Count; }
        }

        public int Size()
        {
            return dataHolder.Count;
        }

        public bool IsNull(int index)
        {
            return index >= dataHolder.Count || dataHolder[index].Type == (int)SFSDataType.NULL;
        }

        public bool Contains(object obj)
        {
            foreach (SFSDataWrapper wrapper in dataHolder)
            {
                if (Equals(wrapper.Data, obj))
                {
                    return true;
                }
            }
            return false;
        }

        public object GetElementAt(int index)
        {
            return index < dataHolder.Count ? dataHolder[index].Data : null;
        }

        public void RemoveElementAt(int index)
        {
            if (index < dataHolder.Count)
            {
                dataHolder.RemoveAt(index);
            }
        }

        public SFSDataWrapper GetWrappedElementAt(int index)
        {
            return index < dataHolder.Count ? dataHolder[index] : null;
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
            SFSObject.DumpEntries(sb, indent, '[', ']', dataHolder.Select(wrapper => ("", wrapper)));
        }

        public bool GetBool(int index) { return GetValue<bool>(index); }
        public byte GetByte(int index) { return GetValue<byte>(index); }
        public short GetShort(int index) { return GetValue<short>(index); }
        public int GetInt(int index) { return GetValue<int>(index); }
        public long GetLong(int index) { return GetValue<long>(index); }
        public float GetFloat(int index) { return GetValue<float>(index); }
        public double GetDouble(int index) { return GetValue<double>(index); }
        public string GetUtfString(int index) { return GetValue<string>(index); }
        public string GetText(int index) { return GetValue<string>(index); }
        public bool[] GetBoolArray(int index) { return GetValue<bool[]>(index); }
        public short[] GetShortArray(int index) { return GetValue<short[]>(index); }
        public int[] GetIntArray(int index) { return GetValue<int[]>(index); }
        public long[] GetLongArray(int index) { return GetValue<long[]>(index); }
        public float[] GetFloatArray(int index) { return GetValue<float[]>(index); }
        public double[] GetDoubleArray(int index) { return GetValue<double[]>(index); }
        public string[] GetUtfStringArray(int index) { return GetValue<string[]>(index); }
        public ISFSArray GetSFSArray(int index) { return GetValue<ISFSArray>(index); }
        public ISFSObject GetSFSObject(int index) { return GetValue<ISFSObject>(index); }

        public void AddNull() { dataHolder.Add(new SFSDataWrapper(SFSDataType.NULL, null)); }
        public void AddBool(bool val) { dataHolder.Add(new SFSDataWrapper(SFSDataType.BOOL, val)); }
        public void AddByte(byte val) { dataHolder.Add(new SFSDataWrapper(SFSDataType.BYTE, val)); }
        public void AddShort(short val) { dataHolder.Add(new SFSDataWrapper(SFSDataType.SHORT, val)); }
        public void AddInt(int val) { dataHolder.Add(new SFSDataWrapper(SFSDataType.INT, val)); }
        public void AddLong(long val) { dataHolder.Add(new SFSDataWrapper(SFSDataType.LONG, val)); }
        public void AddFloat(float val) { dataHolder.Add(new SFSDataWrapper(SFSDataType.FLOAT, val)); }
        public void AddDouble(double val) { dataHolder.Add(new SFSDataWrapper(SFSDataType.DOUBLE, val)); }
        public void AddUtfString(string val) { dataHolder.Add(new SFSDataWrapper(SFSDataType.UTF_STRING, val)); }
        public void AddText(string val) { dataHolder.Add(new SFSDataWrapper(SFSDataType.TEXT, val)); }
        public void AddBoolArray(bool[] val) { dataHolder.Add(new SFSDataWrapper(SFSDataType.BOOL_ARRAY, val)); }
        public void AddShortArray(short[] val) { dataHolder.Add(new SFSDataWrapper(SFSDataType.SHORT_ARRAY, val)); }
        public void AddIntArray(int[] val) { dataHolder.Add(new SFSDataWrapper(SFSDataType.INT_ARRAY, val)); }
        public void AddLongArray(long[] val) { dataHolder.Add(new SFSDataWrapper(SFSDataType.LONG_ARRAY, val)); }
        public void AddFloatArray(float[] val) { dataHolder.Add(new SFSDataWrapper(SFSDataType.FLOAT_ARRAY, val)); }
        public void AddDoubleArray(double[] val) { dataHolder.Add(new SFSDataWrapper(SFSDataType.DOUBLE_ARRAY, val)); }
        public void AddUtfStringArray(string[] val) { dataHolder.Add(new SFSDataWrapper(SFSDataType.UTF_STRING_ARRAY, val)); }
        public void AddSFSArray(ISFSArray val) { dataHolder.Add(new SFSDataWrapper(SFSDataType.SFS_ARRAY, val)); }
        public void AddSFSObject(ISFSObject val) { dataHolder.Add(new SFSDataWrapper(SFSDataType.SFS_OBJECT, val)); }
        public void Add(SFSDataWrapper val) { dataHolder.Add(val); }
    }
}
