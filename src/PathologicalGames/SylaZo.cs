/*
 * Keeps one global registry of SpawnPools and, for a fixed set of pool names, caches the pool
 * looked up from it on first access. ClearPools only drops those cached references, so the next
 * getter call reads Pools again and picks up any replaced pool. InstanceHandler sends the creation
 * and destruction of pooled instances through optional delegates, or through Unity's
 * Object.Instantiate and Object.Destroy when no delegate is set.
 */
#region

using UnityEngine;

#endregion

namespace PathologicalGames
{
    /// <summary>
    /// Provides simple access to all SpawnPools.
    /// </summary>
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();

        #region - ACCESS HELPERS -

        private static SpawnPool _particles;
        private static SpawnPool _enemies;
        private static SpawnPool _projectiles;
        private static SpawnPool _objects;
        private static SpawnPool _bombs;
        private static SpawnPool _audio;
        private static SpawnPool _pickups;
        private static SpawnPool _dialogs;

        /// <summary>
        /// Each getter indexes Pools by a fixed string on first use and stores the result; every
        /// later call returns the stored reference until ClearPools resets it.
        /// </summary>
        public static SpawnPool Audio => _audio != null ? _audio : _audio = Pools["Audio"];

        public static SpawnPool Particles =>
            _particles != null ? _particles : _particles = Pools["Particles"];

        public static SpawnPool Enemies => _enemies != null ? _enemies : _enemies = Pools["Enemies"];

        public static SpawnPool Projectiles =>
            _projectiles != null ? _projectiles : _projectiles = Pools["Projectiles"];

        public static SpawnPool Pickups => _pickups != null ? _pickups : _pickups = Pools["Pickups"];

        public static SpawnPool Objects => _objects != null ? _objects : _objects = Pools["Objects"];

        public static SpawnPool Bombs => _bombs != null ? _bombs : _bombs = Pools["Bombs"];

        public static SpawnPool Dialogs => _dialogs != null ? _dialogs : _dialogs = Pools["Dialogs"];
        #endregion

        /// <summary>
        /// The Pools dictionary itself is left untouched; only the cached fields are nulled,
        /// forcing the next getter to look up again.
        /// </summary>
        public static void ClearPools()
        {
            _particles = null;
            _enemies = null;
            _projectiles = null;
            _objects = null;
            _bombs = null;
            _audio = null;
            _pickups = null;
            _dialogs = null;
        }
    }

    /// <summary>
    /// Provides a way to override how PrefabPools instantiate new instances of a
    /// prefab
    /// </summary>
    public static class InstanceHandler
    {
        public delegate GameObject InstantiateDelegate(GameObject prefab, Vector3 pos, Quaternion rot);
        public delegate void DestroyDelegate(GameObject instance);

        public static InstantiateDelegate InstantiateDelegates;
        public static DestroyDelegate DestroyDelegates;


        internal static GameObject InstantiatePrefab(GameObject prefab, Vector3 pos, Quaternion rot)
        {
            // When several methods are subscribed, all run, and the instance returned is the one
            // from the last subscriber.
            if(InstantiateDelegates != null) return InstantiateDelegates(prefab, pos, rot);
            return Object.Instantiate(prefab, pos, rot);
        }

        internal static void DestroyInstance(GameObject instance)
        {
            // Any subscribed delegate fully replaces Object.Destroy, so the delegate is
            // responsible for disposing of the instance.
            if(DestroyDelegates != null) DestroyDelegates(instance);
            else Object.Destroy(instance);
        }
    }
}
