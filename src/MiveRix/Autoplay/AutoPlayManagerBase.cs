// Base of the autoplay bot: one instance (found in the scenes, or created and kept across scenes when
// the bot is started by cheat), and StartAutoplay for the game-specific routine.
using UnityEngine;

namespace MiveRix.Autoplay
{
    public abstract class AutoPlayManagerBase<T> : MonoBehaviour where T : AutoPlayManagerBase<T>
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                    if (_instance == null)
                    {
                        var go = new GameObject(typeof(T).Name);
                        DontDestroyOnLoad(go);
                        _instance = go.AddComponent<T>();
                    }
                }
                return _instance;
            }
        }

        public abstract void StartAutoplay();
    }
}
