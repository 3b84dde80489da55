// Stand-in for the Unity engine's JsonUtility, with Unity's rules: only public or [SerializeField]
// instance fields (no properties), [Serializable] nested classes, List<T> and arrays, case-sensitive
// names, missing keys keep their values, no top-level arrays, enums as numbers. Parsing uses
// System.Text.Json's JsonDocument; the field mapping is written here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Reads JSON into new or existing objects and writes objects to JSON, using Unity's field
    /// rules as given in Serial. Reading parses into a JsonDocument whose root must be an object,
    /// then Serial.Fill walks the serialized fields and converts each value. Writing walks the same
    /// field list recursively, stopping at depth 10.
    /// </summary>
    public static class JsonUtility
    {
        const int MaxDepth = 10;

        public static T FromJson<T>(string json)
        {
            object r = FromJson(json, typeof(T));
            return r == null ? default(T) : (T)r;
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrWhiteSpace(json)) return null;
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (!Serial.IsRootType(type) || typeof(Object).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            }
            using (JsonDocument doc = Parse(json))
            {
                object target = Serial.New(type);
                Serial.Fill(target, type, doc.RootElement, 0);
                return target;
            }
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrWhiteSpace(json)) return;
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            using (JsonDocument doc = Parse(json))
            {
                Serial.Fill(objectToOverwrite, objectToOverwrite.GetType(), doc.RootElement, 0);
            }
        }

        static JsonDocument Parse(string json)
        {
            JsonDocument doc;
            try
            {
                doc = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip });
            }
            catch (JsonException ex)
            {
                throw new ArgumentException("JSON parse error: " + ex.Message);
            }
            if (doc.RootElement.ValueKind != JsonValueKind.Object)
            {
                doc.Dispose();
                throw new ArgumentException("JSON must represent an object type.");
            }
            return doc;
        }

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            Type t = obj.GetType();
            if (!Serial.IsRootType(t) && !(obj is MonoBehaviour)) return "{}";
            StringBuilder sb = new StringBuilder();
            WriteObject(sb, obj, t, prettyPrint, 0);
            return sb.ToString();
        }

        static void WriteObject(StringBuilder sb, object obj, Type t, bool pretty, int depth)
        {
            List<FieldInfo> fields = Serial.Fields(t);
            if (fields.Count == 0 || depth > MaxDepth)
            {
                sb.Append("{}");
                return;
            }
            sb.Append('{');
            bool first = true;
            foreach (FieldInfo f in fields)
            {
                if (!first) sb.Append(',');
                first = false;
                if (pretty) NewLine(sb, depth + 1);
                WriteString(sb, f.Name);
                sb.Append(pretty ? ": " : ":");
                WriteValue(sb, f.GetValue(obj), f.FieldType, pretty, depth + 1);
            }
            if (pretty) NewLine(sb, depth);
            sb.Append('}');
        }

        static void NewLine(StringBuilder sb, int depth)
        {
            sb.Append('\n');
            sb.Append(' ', depth * 4);
        }

        static void WriteValue(StringBuilder sb, object v, Type t, bool pretty, int depth)
        {
            if (t == typeof(string))
            {
                WriteString(sb, (string)v ?? "");
            }
            else if (t == typeof(bool))
            {
                sb.Append((bool)v ? "true" : "false");
            }
            else if (t == typeof(float))
            {
                sb.Append(Num(((float)v).ToString("R", CultureInfo.InvariantCulture)));
            }
            else if (t == typeof(double))
            {
                sb.Append(Num(((double)v).ToString("R", CultureInfo.InvariantCulture)));
            }
            else if (t.IsEnum)
            {
                sb.Append(Convert.ToInt64(v, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
            }
            else if (t.IsPrimitive || t == typeof(decimal))
            {
                sb.Append(Convert.ToString(v is char c ? (int)c : v, CultureInfo.InvariantCulture));
            }
            else if (typeof(Object).IsAssignableFrom(t))
            {
                sb.Append("{\"instanceID\":").Append(v is Object o && o != null ? o.GetInstanceID() : 0).Append('}');
            }
            else if (Serial.ElementType(t) != null)
            {
                Type et = Serial.ElementType(t);
                IList list = v as IList;
                if (list == null || list.Count == 0)
                {
                    sb.Append("[]");
                    return;
                }
                sb.Append('[');
                for (int i = 0; i < list.Count; i++)
                {
                    if (i > 0) sb.Append(',');
                    if (pretty) NewLine(sb, depth + 1);
                    WriteValue(sb, list[i], et, pretty, depth + 1);
                }
                if (pretty) NewLine(sb, depth);
                sb.Append(']');
            }
            else
            {
                WriteObject(sb, v ?? Serial.New(t), t, pretty, depth);
            }
        }

        static string Num(string s)
        {
            if (s == "NaN" || s.Contains("Infinity")) return "0";
            return s.IndexOfAny(new[] { '.', 'E', 'e' }) < 0 ? s + ".0" : s;
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }

    /// <summary>Unity's serialization rules, shared by JsonUtility, the prefab builder and Instantiate.</summary>
    internal static class Serial
    {
        static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();

        internal static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

        /// <summary>The serialized fields, base class fields first.</summary>
        internal static List<FieldInfo> Fields(Type type)
        {
            lock (s_Fields)
            {
                if (s_Fields.TryGetValue(type, out List<FieldInfo> list)) return list;
                list = new List<FieldInfo>();
                Stack<Type> chain = new Stack<Type>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ValueType); t = t.BaseType) chain.Push(t);
                foreach (Type t in chain)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (IsSerialized(f)) list.Add(f);
                    }
                }
                s_Fields[type] = list;
                return list;
            }
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            if (f.IsDefined(typeof(CompilerGeneratedAttribute), false)) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) return false;
            return IsSerializableType(f.FieldType, true);
        }

        internal static bool IsSerializableType(Type t, bool allowList)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            Type et = ElementType(t);
            if (et != null) return allowList && IsSerializableType(et, false);
            return IsStructured(t);
        }

        /// <summary>A [Serializable] class or struct (not a collection, delegate or interface).</summary>
        internal static bool IsStructured(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsInterface || t.IsAbstract || t.IsPointer) return false;
            if (typeof(Delegate).IsAssignableFrom(t) || ElementType(t) != null) return false;
            if (typeof(Object).IsAssignableFrom(t)) return false;
            if (t.Namespace != null && (t.Namespace == "System" || t.Namespace.StartsWith("System."))) return false;
            return t.IsSerializable || t.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>A top-level JSON type: any plain class or struct ([Serializable] is needed only
        /// on nested ones).</summary>
        internal static bool IsRootType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsInterface || t.IsAbstract || t.IsArray) return false;
            if (typeof(Delegate).IsAssignableFrom(t) || ElementType(t) != null) return false;
            return t.Namespace == null || !(t.Namespace == "System" || t.Namespace.StartsWith("System."));
        }

        /// <summary>The element type of T[] or List&lt;T&gt;, else null.</summary>
        internal static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 ? t.GetElementType() : null;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }

        internal static object New(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(t, true);
            }
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        internal static IList NewList(Type listType, int count)
        {
            Type et = ElementType(listType);
            if (listType.IsArray) return Array.CreateInstance(et, count);
            IList list = (IList)Activator.CreateInstance(listType);
            for (int i = 0; i < count; i++) list.Add(et.IsValueType ? Activator.CreateInstance(et) : null);
            return list;
        }

        /// <summary>Sets the fields named in the JSON object; the others keep their values, except that
        /// null strings, lists and nested classes become empty ones, as the engine's serializer does.</summary>
        internal static void Fill(object target, Type type, JsonElement obj, int depth)
        {
            Dictionary<string, JsonElement> props = new Dictionary<string, JsonElement>();
            if (obj.ValueKind == JsonValueKind.Object)
            {
                foreach (JsonProperty p in obj.EnumerateObject()) props[p.Name] = p.Value;
            }
            foreach (FieldInfo f in Fields(type))
            {
                object cur = f.GetValue(target);
                if (props.TryGetValue(f.Name, out JsonElement v))
                {
                    f.SetValue(target, Read(v, f.FieldType, cur, depth + 1));
                }
                else if (cur == null && depth < 10 && !typeof(Object).IsAssignableFrom(f.FieldType))
                {
                    f.SetValue(target, Empty(f.FieldType, depth + 1));
                }
            }
        }

        static object Empty(Type t, int depth)
        {
            if (t == typeof(string)) return "";
            if (ElementType(t) != null) return NewList(t, 0);
            if (IsStructured(t))
            {
                object o = New(t);
                if (!t.IsValueType) Fill(o, t, default(JsonElement), depth);
                return o;
            }
            return null;
        }

        /// <summary>Converts a JSON value to the field type; values that do not fit keep `existing`.</summary>
        internal static object Read(JsonElement v, Type t, object existing, int depth)
        {
            try
            {
                return ReadValue(v, t, existing, depth);
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is InvalidOperationException || ex is ArgumentException)
            {
                return existing;
            }
        }

        static object ReadValue(JsonElement v, Type t, object existing, int depth)
        {
            JsonValueKind k = v.ValueKind;
            if (t == typeof(string))
            {
                if (k == JsonValueKind.String) return v.GetString();
                if (k == JsonValueKind.Null) return "";
                return v.GetRawText();
            }
            if (t == typeof(bool))
            {
                if (k == JsonValueKind.True || k == JsonValueKind.False) return v.GetBoolean();
                if (k == JsonValueKind.Number) return v.GetDouble() != 0;
                if (k == JsonValueKind.String) return bool.Parse(v.GetString());
                return existing;
            }
            if (t.IsEnum)
            {
                if (k == JsonValueKind.Number) return Enum.ToObject(t, v.TryGetInt64(out long l) ? l : (long)v.GetDouble());
                if (k == JsonValueKind.String) return Enum.Parse(t, v.GetString(), true);
                return existing;
            }
            if (t.IsPrimitive || t == typeof(decimal))
            {
                if (k == JsonValueKind.Number)
                {
                    if (t == typeof(float) || t == typeof(double) || t == typeof(decimal)) return Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
                    if (v.TryGetInt64(out long l)) return Convert.ChangeType(l, t, CultureInfo.InvariantCulture);
                    if (t == typeof(ulong) && v.TryGetUInt64(out ulong ul)) return ul;
                    return Convert.ChangeType(Math.Truncate(v.GetDouble()), t, CultureInfo.InvariantCulture);
                }
                if (k == JsonValueKind.String)
                {
                    string s = v.GetString();
                    if (t == typeof(float) || t == typeof(double) || t == typeof(decimal)) return Convert.ChangeType(double.Parse(s, CultureInfo.InvariantCulture), t, CultureInfo.InvariantCulture);
                    return Convert.ChangeType(long.Parse(s, CultureInfo.InvariantCulture), t, CultureInfo.InvariantCulture);
                }
                if (k == JsonValueKind.True || k == JsonValueKind.False) return Convert.ChangeType(v.GetBoolean() ? 1 : 0, t, CultureInfo.InvariantCulture);
                return existing;
            }
            if (typeof(Object).IsAssignableFrom(t)) return existing;
            Type et = ElementType(t);
            if (et != null)
            {
                if (k != JsonValueKind.Array) return existing ?? NewList(t, 0);
                IList list = NewList(t, t.IsArray ? v.GetArrayLength() : 0);
                int i = 0;
                foreach (JsonElement e in v.EnumerateArray())
                {
                    object item = Read(e, et, et.IsValueType ? Activator.CreateInstance(et) : null, depth + 1);
                    if (item == null && IsStructured(et) && depth < 10) item = Empty(et, depth + 1);
                    if (t.IsArray) list[i++] = item;
                    else list.Add(item);
                }
                return list;
            }
            if (IsStructured(t))
            {
                if (k != JsonValueKind.Object || depth > 10) return existing ?? (depth > 10 ? null : Empty(t, depth));
                object target = existing ?? New(t);
                Fill(target, t, v, depth);
                return target;
            }
            return existing;
        }
    }
}
