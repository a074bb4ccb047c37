// GameObject helpers.
using UnityEngine;

namespace ELRENOR
{
    public static class GameObjectExtensions
    {
        public static void SetChildrenActive(this GameObject gameObject, bool active)
        {
            gameObject.transform.SetChildrenActive(active);
        }

        // "Root/Parent/Name" of the object in its scene hierarchy.
        public static string HierarchyPath(this GameObject gameObject, bool includeScene = false)
        {
            return gameObject.transform.HierarchyPath(includeScene);
        }

        // The object's component of type T, added when it has none.
        public static T EnsureExists<T>(this GameObject gameObject) where T : Component
        {
            T component = gameObject.GetComponent<T>();
            return component != null ? component : gameObject.AddComponent<T>();
        }

        public static bool IsInLayerMask(this GameObject gameObject, LayerMask mask)
        {
            return (mask.value & (1 << gameObject.layer)) != 0;
        }
    }
}
