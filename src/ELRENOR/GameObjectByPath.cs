// Serialized reference to a scene object by its hierarchy path ("Root/Child/Object"), found when asked for.
using System;
using UnityEngine;

namespace ELRENOR
{
    [Serializable]
    public class GameObjectByPath
    {
        public string path;

        public string gameobjectName
        {
            // The text after the last slash. A path with no slash is returned whole, because
            // LastIndexOf gives -1.
            get { return string.IsNullOrEmpty(path) ? "" : path.Substring(path.LastIndexOf('/') + 1); }
        }

        public GameObject Get()
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            string trimmed = path.TrimStart('/');
            int slash = trimmed.IndexOf('/');
            // GameObject.Find finds only active objects. The rest of the path is then searched
            // under that root with Transform.Find, which also finds inactive children.
            GameObject root = GameObject.Find(slash < 0 ? trimmed : trimmed.Substring(0, slash));
            if (root == null || slash < 0)
            {
                return root;
            }
            Transform child = root.transform.Find(trimmed.Substring(slash + 1));
            return child == null ? null : child.gameObject;
        }
    }
}
