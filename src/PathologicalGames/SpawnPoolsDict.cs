// Stand-in for PathologicalGames PoolManager's SpawnPoolsDict: the live SpawnPools by pool name.
using System.Collections.Generic;

namespace PathologicalGames
{
    public class SpawnPoolsDict
    {
        readonly Dictionary<string, SpawnPool> _pools = new Dictionary<string, SpawnPool>();

        public SpawnPool this[string key]
        {
            get
            {
                if (_pools.TryGetValue(key, out SpawnPool pool)) return pool;
                throw new KeyNotFoundException("A pool with the name '" + key + "' not found.");
            }
        }

        internal void Add(SpawnPool pool)
        {
            // Adding a pool whose name is already taken replaces the earlier entry.
            _pools[pool.poolName] = pool;
        }

        internal bool Remove(SpawnPool pool)
        {
            // Removes the entry only when it still holds this very pool, so a newer pool of the
            // same name stays listed.
            return _pools.TryGetValue(pool.poolName, out SpawnPool p) && p == pool && _pools.Remove(pool.poolName);
        }
    }
}
