/*
 * Pool whose Spawn takes an item from the base pool, calls its OnSpawn and schedules its timed
 * return to this pool; Despawn returns the item to the base pool, then calls OnDespawn.
 */
using UnityEngine;

namespace ELRENOR
{
    public class AutoDespawnPool : AbstractPoolableMonoPool<AutoDespawnPoolableMono>
    {
        public override AutoDespawnPoolableMono Spawn()
        {
            var item = base.Spawn();
            item.OnSpawn();
            item.PlanDespawn(this);
            return item;
        }

        public override void Despawn(AutoDespawnPoolableMono myPoolableMono)
        {
            base.Despawn(myPoolableMono);
            myPoolableMono.OnDespawn();
        }
    }
}
