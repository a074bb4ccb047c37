// Scene singleton of the ELRENOR framework: Awake registers the instance; Instance falls back to the
// live object of type T found in the loaded scenes.
using UnityEngine;

namespace ELRENOR
{
    public class Singleton<T> : ELRENORMono where T : MonoBehaviour
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                }
                return _instance;
            }
        }

        public static T instance
        {
            get { return Instance; }
        }

        protected virtual void Awake()
        {
            _instance = this as T;
        }
    }
}
