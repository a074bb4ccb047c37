// Stand-in for UnityEngine.Resources (engine): Load/LoadAll over assets the host registers under a path
// (Resources.Register), FindObjectsOfTypeAll over live objects and assets.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly List<KeyValuePair<string, Object>> s_Assets = new List<KeyValuePair<string, Object>>();

        // Host API: registers an asset under a Resources path ("Parameters/ApplicationParameters"). A registered
        // GameObject becomes a prefab asset: it leaves the scene and gets no more messages.
        public static void Register(string path, Object asset)
        {
            if (asset is GameObject go) EngineLoop.MakeAsset(go);
            s_Assets.Add(new KeyValuePair<string, Object>(Normalize(path), asset));
        }

        static string Normalize(string path)
        {
            return (path ?? "").Replace('\\', '/').Trim('/');
        }

        internal static IEnumerable<Object> RegisteredAssets()
        {
            return s_Assets.Select(p => p.Value).Where(o => o);
        }

        internal static void ResetAll()
        {
            s_Assets.Clear();
        }

        static Object As(Object asset, Type type)
        {
            if (!asset) return null;
            if (type.IsInstanceOfType(asset)) return asset;
            if (asset is GameObject go && (typeof(Component).IsAssignableFrom(type) || type.IsInterface)) return go.GetComponent(type);
            return null;
        }

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type systemTypeInstance)
        {
            string p = Normalize(path);
            foreach (KeyValuePair<string, Object> kv in s_Assets)
            {
                if (!string.Equals(kv.Key, p, StringComparison.OrdinalIgnoreCase)) continue;
                Object o = As(kv.Value, systemTypeInstance);
                if (o != null) return o;
            }
            return null;
        }

        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string folder = Normalize(path);
            List<Object> result = new List<Object>();
            foreach (KeyValuePair<string, Object> kv in s_Assets)
            {
                bool under = folder.Length == 0 || string.Equals(kv.Key, folder, StringComparison.OrdinalIgnoreCase)
                    || kv.Key.StartsWith(folder + "/", StringComparison.OrdinalIgnoreCase);
                if (!under) continue;
                Object o = As(kv.Value, systemTypeInstance);
                if (o != null && !result.Contains(o)) result.Add(o);
            }
            return result.ToArray();
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object => FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray();

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            return EngineLoop.FindObjects(type, true, true).ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Nothing is unloaded here, and the operation is already complete on return. Unity
            // unloads unreferenced assets and finishes later.
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }
}
