// Singleton that creates itself (on a new GameObject kept across scenes) when first asked for.
using UnityEngine;

namespace MiveRix
{
    public class SingletonAutoInstance<T> : MonoBehaviour where T : MonoBehaviour
    {
        protected static T _instance;

        public static T Instance
        {
            get
            {
                EnsureInstance();
                return _instance;
            }
        }

        public static void EnsureInstance()
        {
            if (_instance != null)
            {
                return;
            }
            // A T already in the scene is used first. Only a created one is kept across scenes.
            _instance = FindObjectOfType<T>();
            if (_instance == null)
            {
                var go = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<T>();
            }
        }

        protected virtual void Awake()
        {
            // The first to wake becomes the instance. Later copies destroy their whole GameObject,
            // including its other components.
            if (_instance == null)
            {
                _instance = this as T;
            }
            else if (_instance != this)
            {
                Destroy(gameObject);
            }
        }

        public void DelayExec(float delay, System.Action action)
        {
            MonoBehaviourExtensions.DelayExec(this, delay, action);
        }
    }
}
