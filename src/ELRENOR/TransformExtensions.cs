// Transform and component hierarchy helpers.
using UnityEngine;

namespace ELRENOR
{
    public static class TransformExtensions
    {
        public static void DestroyAllChildren(this Transform transform)
        {
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                Transform child = transform.GetChild(i);
                child.SetParent(null, false);
                Object.Destroy(child.gameObject);
            }
        }

        public static void SetChildrenActive(this Transform transform, bool active)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(active);
            }
        }

        // "Root/Parent/Name" of the component's object in its scene hierarchy.
        public static string HierarchyPath(this Component component)
        {
            string path = component.name;
            for (Transform t = component.transform.parent; t != null; t = t.parent)
            {
                path = t.name + "/" + path;
            }
            return path;
        }
    }
}
