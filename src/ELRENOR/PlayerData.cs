// Saved player progress, kept in PlayerPrefs so that a new run finds it. Up to MaxProfiles named
// profiles; every key saved through PlayerData belongs to the current profile. Objects are stored
// as JSON of all their fields (public and private) with their type name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using UnityEngine;

namespace ELRENOR
{
    public static class PlayerData
    {
        /// <summary>
        /// A bool of the current profile, stored as int 1 or 0. It is read on every access, so
        /// after a profile switch Value shows the new profile without a new object.
        /// </summary>
        public class ProfileBool
        {
            private readonly string key;
            private readonly bool defaultValue;

            public ProfileBool(string key, bool defaultValue)
            {
                this.key = key;
                this.defaultValue = defaultValue;
            }

            public bool Value
            {
                // Any stored nonzero int reads as true. A key never saved in this profile gives
                // defaultValue.
                get { return LoadInt(key, defaultValue ? 1 : 0) != 0; }
                set { SaveInt(key, value ? 1 : 0); }
            }

            public static implicit operator bool(ProfileBool profileBool)
            {
                // A null ProfileBool converts to false instead of throwing.
                return profileBool != null && profileBool.Value;
            }

            public override string ToString()
            {
                return key + "=" + Value;
            }
        }

        public class ProfileInt
        {
            private readonly string key;
            private readonly int defaultValue;

            public ProfileInt(string key, int defaultValue)
            {
                this.key = key;
                this.defaultValue = defaultValue;
            }

            public int Value
            {
                get { return LoadInt(key, defaultValue); }
                set { SaveInt(key, value); }
            }

            public static implicit operator int(ProfileInt profileInt)
            {
                return profileInt.Value;
            }

            public override string ToString()
            {
                return key + "=" + Value;
            }
        }

        /// <summary>
        /// Profile indexes run from 0 to MaxProfiles - 1. ProfilesCount and NameIsValid only scan
        /// this range.
        /// </summary>
        public const int MaxProfiles = 16;
        public const int MaxNameLength = 10;
        private const string CurrentProfileKey = "PlayerData.CurrentProfile";
        private const string ProfileNameKey = "PlayerData.ProfileName_";
        private const string ProfileKeysKey = "PlayerData.Keys_";

        #region Profiles

        public static int CurrentProfileIndex
        {
            // Until a profile has been chosen, the current profile is 0.
            get { return PlayerPrefs.HasKey(CurrentProfileKey) ? PlayerPrefs.GetInt(CurrentProfileKey) : 0; }
            set
            {
                // Saved before the event, so listeners of onProfileSelected already see the new
                // index stored.
                PlayerPrefs.SetInt(CurrentProfileKey, value);
                PlayerPrefs.Save();
                GameEventSystem.Events.onProfileSelected.Invoke(value);
            }
        }

        public static string CurrentProfileName
        {
            get { return GetProfileName(CurrentProfileIndex); }
        }

        /// <summary>
        /// Counts used slots, not the highest index: profiles at 0 and 5 give 2.
        /// </summary>
        public static int ProfilesCount
        {
            get
            {
                int count = 0;
                for (int i = 0; i < MaxProfiles; i++)
                {
                    if (HasProfile(i)) count++;
                }
                return count;
            }
        }

        public static bool HasProfile(int index)
        {
            // A slot counts as a profile only while its name is nonempty, so creating one with ""
            // leaves it empty.
            return !string.IsNullOrEmpty(GetProfileName(index));
        }

        public static string GetProfileName(int index)
        {
            return PlayerPrefs.GetString(ProfileNameKey + index, "");
        }

        public static void CreateProfile(int index, string profileName)
        {
            // Writes the same key as SetProfileName; the two differ only in the event raised.
            PlayerPrefs.SetString(ProfileNameKey + index, profileName);
            PlayerPrefs.Save();
            GameEventSystem.Events.onProfileCreated.Invoke(index);
        }

        public static void SetProfileName(int index, string profileName)
        {
            PlayerPrefs.SetString(ProfileNameKey + index, profileName);
            PlayerPrefs.Save();
            GameEventSystem.Events.onProfileRenamed.Invoke(index);
        }

        public static void DeleteProfile(int index)
        {
            // Values are found through the slot's key list and removed before the name. Only keys
            // recorded by Written are removed.
            DeleteProfileKeys(index);
            PlayerPrefs.DeleteKey(ProfileNameKey + index);
            PlayerPrefs.Save();
            GameEventSystem.Events.onProfileDeleted.Invoke(index);
        }

        // A name is valid when it has visible characters, fits MaxNameLength and no other profile uses it.
        public static bool NameIsValid(string profileName, int index)
        {
            if (string.IsNullOrWhiteSpace(profileName) || profileName.Trim().Length > MaxNameLength)
            {
                return false;
            }
            for (int i = 0; i < MaxProfiles; i++)
            {
                // The slot being named is skipped, so a profile may keep its own name. Names are
                // trimmed and compared ignoring case: "Bob " clashes with "bob".
                if (i != index && string.Equals(GetProfileName(i).Trim(), profileName.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region Values of the current profile

        public static bool HasKey(string key)
        {
            return PlayerPrefs.HasKey(ProfileKey(key));
        }

        public static void Delete(string key)
        {
            // The key is also dropped from the profile's key list, so DeleteProfile no longer
            // visits it.
            PlayerPrefs.DeleteKey(ProfileKey(key));
            List<string> keys = LoadKeyList(CurrentProfileIndex);
            if (keys.Remove(key))
            {
                SaveKeyList(CurrentProfileIndex, keys);
            }
            PlayerPrefs.Save();
        }

        public static void SaveInt(string key, int value)
        {
            PlayerPrefs.SetInt(ProfileKey(key), value);
            Written(key);
        }

        public static int LoadInt(string key, int defaultValue = 0)
        {
            string fullKey = ProfileKey(key);
            return PlayerPrefs.HasKey(fullKey) ? PlayerPrefs.GetInt(fullKey) : defaultValue;
        }

        public static void SaveFloat(string key, float value)
        {
            PlayerPrefs.SetFloat(ProfileKey(key), value);
            Written(key);
        }

        public static float LoadFloat(string key, float defaultValue = 0f)
        {
            string fullKey = ProfileKey(key);
            return PlayerPrefs.HasKey(fullKey) ? PlayerPrefs.GetFloat(fullKey) : defaultValue;
        }

        public static void SaveString(string key, string value)
        {
            // A null value is stored as "", so LoadString then returns "", not its default.
            PlayerPrefs.SetString(ProfileKey(key), value ?? "");
            Written(key);
        }

        public static string LoadString(string key, string defaultValue = "")
        {
            string fullKey = ProfileKey(key);
            return PlayerPrefs.HasKey(fullKey) ? PlayerPrefs.GetString(fullKey, defaultValue) : defaultValue;
        }

        public static void SaveObject(string key, object value)
        {
            // Layout: {"type": "<FullName>, <assembly>", "value": ...}. A null value stores a null
            // type, which LoadObject returns as defaultValue.
            var root = new JsonObject
            {
                ["type"] = value == null ? null : TypeName(value.GetType()),
                ["value"] = value == null ? null : Write(value, value.GetType())
            };
            SaveString(key, root.ToJsonString());
        }

        public static object LoadObject(string key)
        {
            return LoadObject(key, null);
        }

        public static object LoadObject(string key, object defaultValue)
        {
            if (!HasKey(key))
            {
                return defaultValue;
            }
            try
            {
                JsonNode root = JsonNode.Parse(LoadString(key, ""));
                string typeName = (string)root?["type"];
                // A type that is renamed or moved resolves to null here, and the caller gets
                // defaultValue.
                Type type = typeName == null ? null : Type.GetType(typeName);
                if (type == null)
                {
                    return defaultValue;
                }
                return Read(root["value"], type);
            }
            catch (Exception e)
            {
                // A parse or conversion failure is logged and returns defaultValue, so a bad save
                // never throws to the caller.
                Debug.LogWarning("PlayerData: could not read '" + key + "': " + e.Message);
                return defaultValue;
            }
        }

        #endregion

        #region Storage

        /// <summary>
        /// Example: key "gold" in profile 3 is stored as "P3_gold". The profile is read at each
        /// call, so switching profiles redirects every access.
        /// </summary>
        private static string ProfileKey(string key)
        {
            return "P" + CurrentProfileIndex + "_" + key;
        }

        /// <summary>
        /// Every save records its key in the profile's list so DeleteProfile can find it. Each
        /// Save* call then flushes PlayerPrefs to disk.
        /// </summary>
        private static void Written(string key)
        {
            int profile = CurrentProfileIndex;
            List<string> keys = LoadKeyList(profile);
            if (!keys.Contains(key))
            {
                keys.Add(key);
                SaveKeyList(profile, keys);
            }
            PlayerPrefs.Save();
        }

        private static List<string> LoadKeyList(int profile)
        {
            string text = PlayerPrefs.GetString(ProfileKeysKey + profile, "");
            // Keys are separated by newlines. Empty entries are dropped, so an unsaved list reads
            // as no keys.
            return new List<string>(text.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
        }

        private static void SaveKeyList(int profile, List<string> keys)
        {
            PlayerPrefs.SetString(ProfileKeysKey + profile, string.Join("\n", keys));
        }

        private static void DeleteProfileKeys(int profile)
        {
            foreach (string key in LoadKeyList(profile))
            {
                PlayerPrefs.DeleteKey("P" + profile + "_" + key);
            }
            PlayerPrefs.DeleteKey(ProfileKeysKey + profile);
        }

        #endregion

        #region Object serialization

        private static string TypeName(Type type)
        {
            // No version is included, so the name still resolves after a rebuild.
            return type.FullName + ", " + type.Assembly.GetName().Name;
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            // Walks the base types one level at a time with DeclaredOnly. This picks up private
            // fields of base classes, once each. [NonSerialized] fields and delegate fields such
            // as events are skipped.
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(field.FieldType))
                    {
                        yield return field;
                    }
                }
            }
        }

        private static JsonNode Write(object value, Type declaredType)
        {
            // Unity objects are written as null, so references to assets or scene objects are not
            // kept.
            if (value == null || value is UnityEngine.Object)
            {
                return null;
            }
            Type type = value.GetType();
            if (value is string s) return JsonValue.Create(s);
            if (value is bool b) return JsonValue.Create(b);
            // Enums are stored by name, so reordering members keeps old saves. A renamed member
            // makes Enum.Parse throw.
            if (type.IsEnum) return JsonValue.Create(value.ToString());
            // A float is widened to double; Read narrows it back.
            if (value is float f) return JsonValue.Create((double)f);
            if (value is double d) return JsonValue.Create(d);
            if (value is decimal m) return JsonValue.Create(m);
            // Other primitives go through Int64. A ulong above long.MaxValue throws
            // OverflowException.
            if (type.IsPrimitive) return JsonValue.Create(Convert.ToInt64(value));
            if (value is IList list)
            {
                // Non-generic lists fall back to object as their element type.
                Type elementType = type.IsArray ? type.GetElementType() : (type.IsGenericType ? type.GetGenericArguments()[0] : typeof(object));
                var array = new JsonArray();
                foreach (object item in list)
                {
                    array.Add(Write(item, elementType));
                }
                return array;
            }
            var obj = new JsonObject();
            // "$type" is written only when the runtime type differs from the declared one, e.g. a
            // subclass held in a base-typed field. Read uses it to build that class.
            if (type != declaredType)
            {
                obj["$type"] = TypeName(type);
            }
            foreach (FieldInfo field in SerializedFields(type))
            {
                obj[field.Name] = Write(field.GetValue(value), field.FieldType);
            }
            return obj;
        }

        private static object Read(JsonNode node, Type type)
        {
            if (node == null)
            {
                // JSON null gives the default for value types (0, false) and null for reference
                // types.
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type == typeof(string)) return (string)node;
            if (type == typeof(bool)) return (bool)node;
            if (type.IsEnum) return Enum.Parse(type, (string)node);
            if (type == typeof(float)) return (float)(double)node;
            if (type == typeof(double)) return (double)node;
            if (type == typeof(decimal)) return (decimal)node;
            // Narrows back to the field's type: 300 into a byte field throws OverflowException,
            // which LoadObject turns into defaultValue.
            if (type.IsPrimitive) return Convert.ChangeType((long)node, type);
            if (node is JsonArray array)
            {
                if (type.IsArray)
                {
                    Type elementType = type.GetElementType();
                    Array result = Array.CreateInstance(elementType, array.Count);
                    for (int i = 0; i < array.Count; i++) result.SetValue(Read(array[i], elementType), i);
                    return result;
                }
                // A list that is not an array needs a public parameterless constructor.
                var list = (IList)Activator.CreateInstance(type);
                Type itemType = type.IsGenericType ? type.GetGenericArguments()[0] : typeof(object);
                foreach (JsonNode item in array) list.Add(Read(item, itemType));
                return list;
            }
            var obj = (JsonObject)node;
            if (obj.TryGetPropertyValue("$type", out JsonNode typeNode))
            {
                // An unknown "$type" falls back to the declared type.
                type = Type.GetType((string)typeNode) ?? type;
            }
            // No constructor or field initializer runs, so fields missing from the JSON stay at
            // their default values.
            object instance = type.IsValueType ? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type);
            foreach (FieldInfo field in SerializedFields(type))
            {
                if (obj.TryGetPropertyValue(field.Name, out JsonNode fieldNode))
                {
                    field.SetValue(instance, Read(fieldNode, field.FieldType));
                }
            }
            return instance;
        }

        #endregion
    }
}
