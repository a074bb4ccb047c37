/*
 * Pooled item that returns itself to its pool once timeToLive milliseconds have passed:
 * PlanDespawn starts a coroutine that waits, then calls the pool's Despawn, so the default of 1000
 * waits one second.
 */
using System.Collections;
using UnityEngine;

namespace ELRENOR
{
    public class AutoDespawnPoolableMono : PoolableMono
    {
        [SerializeField]
        public int timeToLive = 1000;

        public void PlanDespawn(AutoDespawnPool thePool)
        {
            StartCoroutine(DespawnAfterTTL(thePool));
        }

        IEnumerator DespawnAfterTTL(AutoDespawnPool thePool)
        {
            yield return new WaitForSeconds((float)timeToLive / 1000f);
            thePool.Despawn(this);
        }
    }
}
