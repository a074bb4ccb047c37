using System.Collections;
using ELRENOR;
using UnityEngine;

public class PoolableMono : ELRENORMono
{
    /// <summary>
    /// Empty by default; override to reset state on leaving or entering the pool.
    /// </summary>
    public virtual void OnSpawn() {}

    public virtual void OnDespawn() {}

    /// <summary>
    /// Enables to be inside the pool hierarchy with an IEnumerator
    /// that will stay paused while despawned.
    /// </summary>
    public IEnumerator PoolUpdate() { yield break; }
}
