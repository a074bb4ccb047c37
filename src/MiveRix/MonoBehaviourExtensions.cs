// Delayed calls for any MonoBehaviour. They run on one shared host object (DelayExecInstance, kept
// across scenes) so that they still fire when the caller is inactive; a destroyed caller cancels them.
using System;
using System.Collections;
using UnityEngine;

namespace MiveRix
{
    public static class MonoBehaviourExtensions
    {
        public class DelayExecInstance : MonoBehaviour
        {
        }

        private static MonoBehaviour Host
        {
            get { return SingletonAutoInstance<DelayExecInstance>.Instance; }
        }

        // delay in seconds (0 = next frame); realtime ignores Time.timeScale; evenIfDestroyed runs the
        // action even when the owner was destroyed in the meantime.
        public static void DelayExec(this MonoBehaviour owner, float delay, Action action, bool realtime = false, bool evenIfDestroyed = false)
        {
            Host.StartCoroutine(DelayRoutine(owner, delay, realtime, evenIfDestroyed, action, null));
        }

        public static void DelayExec(this MonoBehaviour owner, float delay, Func<IEnumerator> routine, bool realtime = false, bool evenIfDestroyed = false)
        {
            Host.StartCoroutine(DelayRoutine(owner, delay, realtime, evenIfDestroyed, null, routine));
        }

        public static void DelayUntil(this MonoBehaviour owner, Func<bool> condition, Action action)
        {
            Host.StartCoroutine(DelayUntilRoutine(owner, condition, action));
        }

        private static IEnumerator DelayRoutine(MonoBehaviour owner, float delay, bool realtime, bool evenIfDestroyed, Action action, Func<IEnumerator> routine)
        {
            if (delay <= 0f)
            {
                yield return null;
            }
            else if (realtime)
            {
                yield return new WaitForSecondsRealtime(delay);
            }
            else
            {
                yield return new WaitForSeconds(delay);
            }

            if (owner == null && !evenIfDestroyed)
            {
                yield break;
            }
            if (action != null)
            {
                action();
            }
            if (routine != null)
            {
                yield return routine();
            }
        }

        private static IEnumerator DelayUntilRoutine(MonoBehaviour owner, Func<bool> condition, Action action)
        {
            while (!condition())
            {
                if (owner == null)
                {
                    yield break;
                }
                yield return null;
            }
            if (owner != null)
            {
                action();
            }
        }
    }
}
