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
        public static string HierarchyPath(this GameObject gameObject)
        {
            return gameObject.transform.HierarchyPath();
        }
    }
}
