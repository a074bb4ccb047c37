// Stand-in for UnityEngine.ScriptableObject (engine): data objects created by CreateInstance, with Awake/OnEnable.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        internal bool m_EnableSent;

        public ScriptableObject()
        {
            EngineLoop.RegisterScriptableObject(this);
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            Cloner.FillSerializedDefaults(so);
            so.Awaken();
            return so;
        }

        internal void Awaken()
        {
            EngineLoop.Send(this, "Awake");
            if (m_Destroyed) return;
            m_EnableSent = true;
            EngineLoop.Send(this, "OnEnable");
        }
    }
}
