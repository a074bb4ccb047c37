// A string kept in PlayerPrefs under a key shared by all profiles.
using UnityEngine;

namespace ELRENOR
{
    public class SavedString : SavedPlayerData<string>
    {
        public SavedString(string key, string defaultValue)
            : base(key, defaultValue, (k, v) => PlayerPrefs.SetString(k, v ?? ""), (k, d) => PlayerPrefs.HasKey(k) ? PlayerPrefs.GetString(k, d) : d)
        {
        }
    }
}
