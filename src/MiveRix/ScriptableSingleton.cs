// Data asset singleton of the MiveRix helpers: Instance is the asset of type T registered in
// Resources under "<folder>/<TypeName>" ([ScriptableSingletonFolder]) or "<TypeName>", else the first
// asset of type T in Resources; without any asset a default instance is made (with a warning).
using ELRENOR;
using UnityEngine;

namespace MiveRix
{
    public class ScriptableSingleton<T> : ScriptableObject where T : ScriptableObject
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    var folder = (ScriptableSingletonFolderAttribute)System.Attribute.GetCustomAttribute(typeof(T), typeof(ScriptableSingletonFolderAttribute));
                    string path = folder == null || string.IsNullOrEmpty(folder.folder) ? typeof(T).Name : folder.folder.TrimEnd('/') + "/" + typeof(T).Name;
                    _instance = Resources.Load<T>(path);
                    if (_instance == null)
                    {
                        T[] all = Resources.LoadAll<T>("");
                        _instance = all != null && all.Length > 0 ? all[0] : null;
                    }
                    if (_instance == null)
                    {
                        Debug.LogWarning("No " + typeof(T).Name + " asset in Resources/" + path + ", using default values.");
                        _instance = CreateInstance<T>();
                        _instance.name = typeof(T).Name;
                    }
                }
                return _instance;
            }
        }
    }
}
