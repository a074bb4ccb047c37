// Base behaviour of the ELRENOR framework: cached transform, the Init() coroutine started on Start,
// SanityCheck of [NotNull] fields, delayed calls and coroutine helpers.
using System;
using System.Collections;
using System.Reflection;
using MiveRix;
using UnityEngine;

namespace ELRENOR
{
    public class ELRENORMono : MonoBehaviour
    {
        private Transform _transformCached;

        public Transform transformCached
        {
            get
            {
                if (_transformCached == null)
                {
                    _transformCached = transform;
                }
                return _transformCached;
            }
        }

        protected virtual void Start()
        {
            // Init runs as a coroutine and may span frames, while Start itself returns at once.
            StartCoroutine(Init());
        }

        // Started once on Start; overrides chain to the base with "yield return base.Init()".
        public virtual IEnumerator Init()
        {
            yield break;
        }

        // Logs an error for every [NotNull] field left empty; overrides add their own checks.
        public virtual void SanityCheck()
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            // Walks from the concrete type up to, but not including, ELRENORMono. DeclaredOnly at
            // each level lets private fields of every base class be seen once each.
            for (Type type = GetType(); type != null && type != typeof(ELRENORMono); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(flags))
                {
                    var attribute = (NotNullAttribute)Attribute.GetCustomAttribute(field, typeof(NotNullAttribute));
                    if (attribute == null)
                    {
                        continue;
                    }
                    object value = field.GetValue(this);
                    // A destroyed or unassigned Unity object compares equal to null even though
                    // the reference is not null. Both cases count as missing.
                    bool missing = value == null || (value is UnityEngine.Object unityObject && unityObject == null);
                    if (missing)
                    {
                        // Passing this as context lets the log entry select the object.
                        Debug.LogError(name + "." + field.Name + ": " + attribute.message, this);
                    }
                }
            }
        }

        public void DelayExec(float delay, Action action, bool realtime = false, bool evenIfDestroyed = false)
        {
            MonoBehaviourExtensions.DelayExec(this, delay, action, realtime, evenIfDestroyed);
        }

        public void DelayExec(float delay, Func<IEnumerator> routine, bool realtime = false, bool evenIfDestroyed = false)
        {
            MonoBehaviourExtensions.DelayExec(this, delay, routine, realtime, evenIfDestroyed);
        }

        public void DelayUntil(Func<bool> condition, Action action)
        {
            MonoBehaviourExtensions.DelayUntil(this, condition, action);
        }

        public void DestroyCoroutine(ref Coroutine coroutine)
        {
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
                // Nulled so that a second call does nothing.
                coroutine = null;
            }
        }

        public void StopAndStartCoroutine(ref Coroutine coroutine, IEnumerator routine)
        {
            // The previous run is stopped first, so the field holds at most one running routine.
            DestroyCoroutine(ref coroutine);
            coroutine = StartCoroutine(routine);
        }
    }
}
