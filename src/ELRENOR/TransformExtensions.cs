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

        // "Root/Parent/Name" of the component's object in its scene hierarchy, after "Scene:" on request.
        public static string HierarchyPath(this Component component, bool includeScene = false)
        {
            string path = component.name;
            for (Transform t = component.transform.parent; t != null; t = t.parent)
            {
                path = t.name + "/" + path;
            }
            return includeScene ? component.gameObject.scene.name + ":" + path : path;
        }

        // First descendant (depth first) with that name, or null.
        public static Transform FindRecursive(this Transform transform, string name)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                if (child.name == name) return child;
                Transform found = child.FindRecursive(name);
                if (found != null) return found;
            }
            return null;
        }

        // Back to the parent's origin: no local offset, rotation or scale.
        public static void Reset(this Transform transform)
        {
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
        }
    }
}
