// Stand-in for UnityEngine.Events (engine): UnityAction delegates and UnityEvent with runtime listeners
// (no persistent listeners are serialized here, so the persistent count is 0).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized]
        internal List<Delegate> m_Listeners = new List<Delegate>();

        public int GetPersistentEventCount()
        {
            return 0;
        }

        public Object GetPersistentTarget(int index)
        {
            throw new ArgumentOutOfRangeException(nameof(index), "No persistent listener at index " + index);
        }

        public void RemoveAllListeners()
        {
            m_Listeners.Clear();
        }

        internal void Add(Delegate d)
        {
            if (d != null) m_Listeners.Add(d);
        }

        internal void Remove(Delegate d)
        {
            // This stub removes only the last matching registration, whereas Unity removes every
            // listener with the same target and method.
            int i = m_Listeners.LastIndexOf(d);
            if (i >= 0) m_Listeners.RemoveAt(i);
        }

        protected void Invoke(object[] parameters)
        {
            foreach (Delegate d in Snapshot()) d.DynamicInvoke(parameters);
        }

        // Listeners whose target object has been destroyed are not called, as in Unity.
        internal Delegate[] Snapshot()
        {
            if (m_Listeners == null) m_Listeners = new List<Delegate>();
            return m_Listeners.Where(d => !(d.Target is Object o) || o != null).ToArray();
        }

    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);

        public void RemoveListener(UnityAction call) => Remove(call);

        public void Invoke()
        {
            foreach (Delegate d in Snapshot()) ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);

        public void RemoveListener(UnityAction<T0> call) => Remove(call);

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in Snapshot()) ((UnityAction<T0>)d)(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);

        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (Delegate d in Snapshot()) ((UnityAction<T0, T1>)d)(arg0, arg1);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => Add(call);

        public void RemoveListener(UnityAction<T0, T1, T2> call) => Remove(call);

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (Delegate d in Snapshot()) ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2);
        }
    }
}
