// Singleton that creates its own GameObject the first time Instance is asked for and none exists.
using UnityEngine;

namespace ELRENOR
{
    public class AutoSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                // Unity null test, so a destroyed instance is looked up or created again.
                if (_instance == null)
                {
                    // An instance already in the scene is used before a new one is created.
                    _instance = FindObjectOfType<T>();
                    if (_instance == null)
                    {
                        _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                }
                return _instance;
            }
        }

        protected virtual void Awake()
        {
            if (_instance == null)
            {
                _instance = this as T;
            }
            else if (_instance != this)
            {
                Debug.LogWarning("Second " + typeof(T).Name + " destroyed on " + name);
                // Only the first instance is kept. A duplicate destroys its whole GameObject, not
                // just the component.
                Destroy(gameObject);
            }
        }
    }
}
