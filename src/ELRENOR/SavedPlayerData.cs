// A value kept in PlayerPrefs under a key (shared by all profiles). It is read lazily on first use
// and written on every set, through the save/load functions given at construction.
using System;

namespace ELRENOR
{
    public class SavedPlayerData<T>
    {
        private readonly string key;
        private readonly T defaultValue;
        private readonly Action<string, T> save;
        private readonly Func<string, T, T> load;
        private bool loaded;
        private T value;

        public SavedPlayerData(string key, T defaultValue, Action<string, T> save, Func<string, T, T> load)
        {
            this.key = key;
            this.defaultValue = defaultValue;
            this.save = save;
            this.load = load;
        }

        public T Value
        {
            get
            {
                if (!loaded)
                {
                    value = load(key, defaultValue);
                    loaded = true;
                }
                return value;
            }
            set
            {
                this.value = value;
                loaded = true;
                save(key, value);
                UnityEngine.PlayerPrefs.Save();
            }
        }

        public static implicit operator T(SavedPlayerData<T> saved)
        {
            return saved == null ? default(T) : saved.Value;
        }
    }
}
