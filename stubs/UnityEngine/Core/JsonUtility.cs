// Stand-in for UnityEngine.JsonUtility and ISerializationCallbackReceiver (engine): JSON over public and
// [SerializeField] fields; arrays, lists, nested [Serializable] classes and structs; enums as ints;
// UnityEngine.Object references are written as {"instanceID":n} and not read back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();

        void OnAfterDeserialize();
    }

    public static class JsonUtility
    {
        static IEnumerable<FieldInfo> Fields(Type type)
        {
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                 && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || !Cloner.IsSerialized(f)) continue;
                    yield return f;
                }
            }
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        static bool IsSupported(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Nested containers (jagged arrays, arrays of lists, lists of arrays) pass this check
            // and are written and read here. Unity's serializer skips fields of such types.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSupported(t.GetElementType());
            if (IsList(t)) return IsSupported(t.GetGenericArguments()[0]);
            return t.IsSerializable && t.Assembly != typeof(object).Assembly || t.IsValueType && t.Assembly == typeof(Object).Assembly;
        }

        // ---------------------------------------------------------------- writing

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            using (MemoryStream ms = new MemoryStream())
            {
                using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint }))
                {
                    WriteObject(w, obj, 0);
                }
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        static void WriteObject(Utf8JsonWriter w, object obj, int depth)
        {
            if (obj is ISerializationCallbackReceiver r) r.OnBeforeSerialize();
            w.WriteStartObject();
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                if (!IsSupported(f.FieldType)) continue;
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(obj), f.FieldType, depth + 1);
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, object v, Type type, int depth)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                w.WriteStartObject();
                w.WriteNumber("instanceID", v is Object o && o ? o.GetInstanceID() : 0);
                w.WriteEndObject();
                return;
            }
            if (type == typeof(string))
            {
                w.WriteStringValue((string)v ?? "");
                return;
            }
            if (type == typeof(bool))
            {
                w.WriteBooleanValue((bool)v);
                return;
            }
            if (type.IsEnum)
            {
                w.WriteNumberValue(Convert.ToInt64(v, CultureInfo.InvariantCulture));
                return;
            }
            if (type == typeof(float))
            {
                w.WriteNumberValue((float)v);
                return;
            }
            if (type == typeof(double))
            {
                w.WriteNumberValue((double)v);
                return;
            }
            if (type == typeof(char))
            {
                w.WriteNumberValue((int)(char)v);
                return;
            }
            if (type.IsPrimitive)
            {
                if (type == typeof(ulong)) w.WriteNumberValue((ulong)v);
                else w.WriteNumberValue(Convert.ToInt64(v, CultureInfo.InvariantCulture));
                return;
            }
            if (type.IsArray || IsList(type))
            {
                Type et = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                w.WriteStartArray();
                if (v != null)
                {
                    foreach (object e in (IEnumerable)v) WriteValue(w, e, et, depth + 1);
                }
                w.WriteEndArray();
                return;
            }
            if (v == null || depth > 10)
            {
                w.WriteStartObject();
                w.WriteEndObject();
                return;
            }
            // Fields come from the value's runtime type, so a derived instance writes its extra
            // fields. Unity writes a plain [Serializable] field by its declared type only.
            WriteObject(w, v, depth);
        }

        // ---------------------------------------------------------------- reading

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            object obj = type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            using (JsonDocument doc = Parse(json))
            {
                return ReadObject(doc.RootElement, obj);
            }
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            if (string.IsNullOrEmpty(json)) return;
            using (JsonDocument doc = Parse(json))
            {
                ReadObject(doc.RootElement, objectToOverwrite);
            }
        }

        static JsonDocument Parse(string json)
        {
            try
            {
                return JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        static object ReadObject(JsonElement e, object obj)
        {
            if (e.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                if (!IsSupported(f.FieldType) || typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                if (!e.TryGetProperty(f.Name, out JsonElement v)) continue;
                f.SetValue(obj, ReadValue(v, f.FieldType, f.GetValue(obj)));
            }
            if (obj is ISerializationCallbackReceiver r) r.OnAfterDeserialize();
            return obj;
        }

        static object ReadValue(JsonElement e, Type type, object existing)
        {
            if (type == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ValueKind == JsonValueKind.Null ? null : e.GetRawText();
            if (type == typeof(bool)) return e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0;
            if (type.IsEnum) return Enum.ToObject(type, e.ValueKind == JsonValueKind.Number ? e.GetInt64() : 0L);
            if (type.IsPrimitive)
            {
                double d = e.ValueKind == JsonValueKind.Number ? e.GetDouble() : e.ValueKind == JsonValueKind.True ? 1 : 0;
                if (type == typeof(float)) return (float)d;
                if (type == typeof(double)) return d;
                if (type == typeof(char)) return (char)(int)d;
                if (type == typeof(long) && e.ValueKind == JsonValueKind.Number && e.TryGetInt64(out long l)) return l;
                if (type == typeof(ulong) && e.ValueKind == JsonValueKind.Number && e.TryGetUInt64(out ulong ul)) return ul;
                return Convert.ChangeType(Math.Truncate(d), type, CultureInfo.InvariantCulture);
            }
            if (type.IsArray || IsList(type))
            {
                Type et = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                List<object> items = new List<object>();
                if (e.ValueKind == JsonValueKind.Array)
                {
                    foreach (JsonElement item in e.EnumerateArray()) items.Add(ReadValue(item, et, null));
                }
                if (type.IsArray)
                {
                    Array a = Array.CreateInstance(et, items.Count);
                    for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                    return a;
                }
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in items) list.Add(item);
                return list;
            }
            if (e.ValueKind != JsonValueKind.Object) return existing;
            object target = existing ?? (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type));
            return ReadObject(e, target);
        }
    }
}
