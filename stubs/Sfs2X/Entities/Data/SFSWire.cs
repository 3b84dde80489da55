// Stands in for the SmartFoxServer 2X client API: the wire between the client stand-in and the
// server stand-in. One message a line: {"c":"<command>","p":<object>}, where an object is
// {"key":[<SFSDataType code>,<value>],...} and an array is [[<code>,<value>],...], so every value
// keeps its exact type. Shared with the server stand-in (compiled there with SFS_SERVER).
using System;
using System.IO;
using System.Text;
using System.Text.Json;

#if SFS_SERVER
namespace Server.Sfs.Data
#else
namespace Sfs2X.Entities.Data
#endif
{
    internal static class SFSWire
    {
        public static string Encode(string command, ISFSObject payload)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream))
                {
                    writer.WriteStartObject();
                    writer.WriteString("c", command);
                    writer.WritePropertyName("p");
                    WriteObject(writer, payload ?? new SFSObject());
                    writer.WriteEndObject();
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static void Decode(string line, out string command, out SFSObject payload)
        {
            using (JsonDocument doc = JsonDocument.Parse(line))
            {
                command = doc.RootElement.GetProperty("c").GetString();
                payload = ReadObject(doc.RootElement.GetProperty("p"));
            }
        }

        private static void WriteObject(Utf8JsonWriter writer, ISFSObject obj)
        {
            writer.WriteStartObject();
            foreach (string key in obj.GetKeys())
            {
                writer.WritePropertyName(key);
                WriteValue(writer, obj.GetData(key));
            }
            writer.WriteEndObject();
        }

        private static void WriteArray(Utf8JsonWriter writer, ISFSArray arr)
        {
            writer.WriteStartArray();
            for (int i = 0; i < arr.Size(); i++)
            {
                WriteValue(writer, arr.GetWrappedElementAt(i));
            }
            writer.WriteEndArray();
        }

        private static void WriteValue(Utf8JsonWriter writer, SFSDataWrapper wrapper)
        {
            writer.WriteStartArray();
            writer.WriteNumberValue(wrapper.Type);
            object data = wrapper.Data;
            switch ((SFSDataType)wrapper.Type)
            {
                case SFSDataType.NULL: writer.WriteNullValue(); break;
                case SFSDataType.BOOL: writer.WriteBooleanValue((bool)data); break;
                case SFSDataType.BYTE: writer.WriteNumberValue((byte)data); break;
                case SFSDataType.SHORT: writer.WriteNumberValue((short)data); break;
                case SFSDataType.INT: writer.WriteNumberValue((int)data); break;
                case SFSDataType.LONG: writer.WriteNumberValue((long)data); break;
                case SFSDataType.FLOAT: writer.WriteNumberValue((float)data); break;
                case SFSDataType.DOUBLE: writer.WriteNumberValue((double)data); break;
                case SFSDataType.UTF_STRING:
                case SFSDataType.TEXT: writer.WriteStringValue((string)data); break;
                case SFSDataType.SFS_OBJECT: WriteObject(writer, (ISFSObject)data); break;
                case SFSDataType.SFS_ARRAY: WriteArray(writer, (ISFSArray)data); break;
                case SFSDataType.BOOL_ARRAY:
                case SFSDataType.SHORT_ARRAY:
                case SFSDataType.INT_ARRAY:
                case SFSDataType.LONG_ARRAY:
                case SFSDataType.FLOAT_ARRAY:
                case SFSDataType.DOUBLE_ARRAY:
                case SFSDataType.UTF_STRING_ARRAY:
                    writer.WriteStartArray();
                    foreach (object item in (Array)data)
                    {
                        if (item is bool b) writer.WriteBooleanValue(b);
                        else if (item is string s) writer.WriteStringValue(s);
                        else if (item is short h) writer.WriteNumberValue(h);
                        else if (item is int n) writer.WriteNumberValue(n);
                        else if (item is long l) writer.WriteNumberValue(l);
                        else if (item is float f) writer.WriteNumberValue(f);
                        else if (item is double d) writer.WriteNumberValue(d);
                        else writer.WriteNullValue();
                    }
                    writer.WriteEndArray();
                    break;
                default:
                    throw new NotSupportedException("SFS type " + wrapper.Type + " is not carried by this stand-in");
            }
            writer.WriteEndArray();
        }

        private static SFSObject ReadObject(JsonElement element)
        {
            SFSObject obj = new SFSObject();
            foreach (JsonProperty property in element.EnumerateObject())
            {
                obj.Put(property.Name, ReadValue(property.Value));
            }
            return obj;
        }

        private static SFSDataWrapper ReadValue(JsonElement pair)
        {
            SFSDataType type = (SFSDataType)pair[0].GetInt32();
            JsonElement v = pair[1];
            switch (type)
            {
                case SFSDataType.NULL: return new SFSDataWrapper(type, null);
                case SFSDataType.BOOL: return new SFSDataWrapper(type, v.GetBoolean());
                case SFSDataType.BYTE: return new SFSDataWrapper(type, v.GetByte());
                case SFSDataType.SHORT: return new SFSDataWrapper(type, v.GetInt16());
                case SFSDataType.INT: return new SFSDataWrapper(type, v.GetInt32());
                case SFSDataType.LONG: return new SFSDataWrapper(type, v.GetInt64());
                case SFSDataType.FLOAT: return new SFSDataWrapper(type, v.GetSingle());
                case SFSDataType.DOUBLE: return new SFSDataWrapper(type, v.GetDouble());
                case SFSDataType.UTF_STRING:
                case SFSDataType.TEXT: return new SFSDataWrapper(type, v.GetString());
                case SFSDataType.SFS_OBJECT: return new SFSDataWrapper(type, ReadObject(v));
                case SFSDataType.SFS_ARRAY:
                    SFSArray arr = new SFSArray();
                    foreach (JsonElement item in v.EnumerateArray())
                    {
                        arr.Add(ReadValue(item));
                    }
                    return new SFSDataWrapper(type, arr);
                case SFSDataType.BOOL_ARRAY: return new SFSDataWrapper(type, ReadList(v, e => e.GetBoolean()));
                case SFSDataType.SHORT_ARRAY: return new SFSDataWrapper(type, ReadList(v, e => e.GetInt16()));
                case SFSDataType.INT_ARRAY: return new SFSDataWrapper(type, ReadList(v, e => e.GetInt32()));
                case SFSDataType.LONG_ARRAY: return new SFSDataWrapper(type, ReadList(v, e => e.GetInt64()));
                case SFSDataType.FLOAT_ARRAY: return new SFSDataWrapper(type, ReadList(v, e => e.GetSingle()));
                case SFSDataType.DOUBLE_ARRAY: return new SFSDataWrapper(type, ReadList(v, e => e.GetDouble()));
                case SFSDataType.UTF_STRING_ARRAY: return new SFSDataWrapper(type, ReadList(v, e => e.GetString()));
                default:
                    throw new NotSupportedException("SFS type " + (int)type + " is not carried by this stand-in");
            }
        }

        private static T[] ReadList<T>(JsonElement v, Func<JsonElement, T> read)
        {
            T[] list = new T[v.GetArrayLength()];
            int i = 0;
            foreach (JsonElement item in v.EnumerateArray())
            {
                list[i++] = read(item);
            }
            return list;
        }
    }
}
