// Stand-in for the UIEventDelegate asset's EventDelegate (namespace UIEventDelegate): a serialized reference to a
// method (target object and method name) set in the inspector; Execute calls each valid delegate of a list in
// order, the method taking no parameters.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace UIEventDelegate
{
    [Serializable]
    public class EventDelegate
    {
        [SerializeField] MonoBehaviour mTarget;
        [SerializeField] string mMethodName;

        public static void Execute(List<EventDelegate> list)
        {
            if (list == null) return;
            foreach (EventDelegate del in list.ToArray())
            {
                del?.Execute();
            }
        }

        bool Execute()
        {
            if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;
            MethodInfo method = mTarget.GetType().GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (method == null)
            {
                Debug.LogError("EventDelegate: " + mTarget.GetType().Name + " has no method " + mMethodName + "()");
                return false;
            }
            method.Invoke(mTarget, null);
            return true;
        }
    }
}
