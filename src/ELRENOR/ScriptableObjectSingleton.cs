// Data asset singleton: Instance is the asset of type T registered in Resources under
// "<folder>/<TypeName>" ([ScriptableSingletonFolder]) or "<TypeName>", else the first asset of type T
// in Resources. Without any asset a default instance is made (with a warning) and HasAsset is false.
using UnityEngine;

namespace ELRENOR
{
    public class ScriptableObjectSingleton<T> : ScriptableObject where T : ScriptableObject
    {
        /// <summary>
        /// Checks use Unity's ==, so a destroyed asset counts as null and is looked up again.
        /// </summary>
        private static T _loaded;
        private static bool _hasAsset;

        protected static T _instance
        {
            get
            {
                if (_loaded == null)
                {
                    _loaded = FindAsset();
                    _hasAsset = _loaded != null;
                    if (_loaded == null)
                    {
                        Debug.LogWarning("No " + typeof(T).Name + " asset in Resources/" + ResourcePath + ", using default values.");
                        // The default lives only in memory. HasAsset replaces it once a real asset
                        // is found, so Instance can change identity.
                        _loaded = CreateInstance<T>();
                        _loaded.name = typeof(T).Name;
                    }
                }
                return _loaded;
            }
        }

        public static T Instance
        {
            get { return _instance; }
        }

        public static bool HasAsset
        {
            get
            {
                // Searches again on every call while no asset is known.
                if (!_hasAsset || _loaded == null)
                {
                    T asset = FindAsset();
                    _hasAsset = asset != null;
                    if (_hasAsset)
                    {
                        _loaded = asset;
                    }
                }
                return _hasAsset;
            }
        }

        internal static string ResourcePath
        {
            get
            {
                var folder = (ScriptableSingletonFolderAttribute)System.Attribute.GetCustomAttribute(typeof(T), typeof(ScriptableSingletonFolderAttribute));
                // Example: folder "Data/" and type Config give "Data/Config".
                return folder == null || string.IsNullOrEmpty(folder.folder) ? typeof(T).Name : folder.folder.TrimEnd('/') + "/" + typeof(T).Name;
            }
        }

        private static T FindAsset()
        {
            T asset = Resources.Load<T>(ResourcePath);
            if (asset == null)
            {
                // With several assets of type T, Resources.LoadAll decides which comes first.
                T[] all = Resources.LoadAll<T>("");
                if (all != null && all.Length > 0)
                {
                    asset = all[0];
                }
            }
            return asset;
        }
    }
}
