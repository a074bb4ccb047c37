// A bool kept in PlayerPrefs (1/0) under a key shared by all profiles.
using UnityEngine;

namespace ELRENOR
{
    public class SavedBool : SavedPlayerData<bool>
    {
        public SavedBool(string key, bool defaultValue)
            : base(key, defaultValue, (k, v) => PlayerPrefs.SetInt(k, v ? 1 : 0), (k, d) => PlayerPrefs.HasKey(k) ? PlayerPrefs.GetInt(k) != 0 : d)
        {
        }
    }
}
