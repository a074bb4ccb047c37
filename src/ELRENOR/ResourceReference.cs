/*
 * Serializable reference to an asset under a Resources folder, stored as a path and loaded on
 * first use through Resources.Load. The non-generic base lets other code handle references of any
 * asset type through a Type and a UnityEngine.Object. The generic class caches the loaded asset,
 * converts implicitly to T and to bool, and can report a name from the path alone, without
 * loading.
 */
namespace ELRENOR {
    using System;
    using UnityEngine;

    [System.Serializable]
    public abstract class BaseResourceReference {
        public abstract System.Type ReferenceType { get; }
        public abstract UnityEngine.Object Resource { get; set; }
    }

    [System.Serializable]
    public class ResourceReference<T> : BaseResourceReference where T : UnityEngine.Object 
    {
        [SerializeField]
        private string path;

        [SerializeField]
        private string guid;

        /// <summary>
        /// This field is not serialized, being private without SerializeField, so it starts null
        /// after deserialization and is filled lazily by Value.
        /// </summary>
        private T resource = null;

        public string name {
            // This getter never triggers a load. For path "UI/Icons/Hero.prefab" without a cached
            // resource, it returns "Hero". With neither a resource nor a path, it returns the
            // literal text "null".
            get
            {
                // UnityEngine.Object's bool conversion is false both for null and for a destroyed
                // object.
                if (resource)
                {
                    return resource.name;
                }
                else if (! string.IsNullOrEmpty(path))
                {
                    string[] names = path.Split('/');

                    string fileName = names[names.Length - 1];

                    return fileName.Split('.')[0];
                }
                else
                {
                    return "null";
                }
            }
        }

        // Using these will hide some of the fact that we are translating
        // the resource reference info to the actual resource, and since
        // that translation is far from instantaneous, might wait (most of
        // the time) if resource is first time called and so on and so on
        // so forth.
        public static implicit operator T (ResourceReference<T> resourceReference) {
            // A null reference converts to null rather than throwing. Otherwise the conversion
            // goes through Value and may load the asset.
            if (resourceReference != null)
            {
                return resourceReference.Value;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// True only when a path is set and Value resolves to a live object. A resource assigned
        /// through the setter while the path is empty therefore still tests false. Evaluating this
        /// may trigger a load.
        /// </summary>
        public static implicit operator bool(ResourceReference<T> resourceReference) {
            return (resourceReference != null) && 
                !string.IsNullOrEmpty(resourceReference.path) &&  // whatch out for empty strings as references
                resourceReference.Value;
        }

        public T Value {
            get {
                if (! resource)
                {
                    if (string.IsNullOrEmpty(path))
                    {
                        return null;
                    }

                    // Resources.Load expects a path relative to a Resources folder, without
                    // extension, and returns null when nothing of type T is there.
                    Load();

                    if (! resource)
                    {
                        // Because resource stays null after a failed load, every later read
                        // retries the load and logs this error again.
                        Debug.LogError("Can't find resource of type " + typeof(T).Name + " at " + path);
                    }
                }

                return resource;
            }
            set {
                resource = value;
            }
        }

        private void Load() {
            resource = Resources.Load<T>(path);
        }

        /// <summary>
        /// Trims a full asset path to the form Resources.Load expects. For example,
        /// "Assets/Resources/Sprites/hero.png" becomes "Sprites/hero.png" after the last
        /// "Resources/", then "Sprites/hero" after the last '.'.
        /// </summary>
        private static string ResourcesRelativePath(string fullPath)
        {
            int index = fullPath.LastIndexOf("Resources/", StringComparison.Ordinal);
            if (index >= 0)
                fullPath = fullPath.Substring(index + "Resources/".Length);
            
            index = fullPath.LastIndexOf('.');
            if (index >= 0)
                fullPath = fullPath.Substring(0, index);
            
            return fullPath;
        }

        public override System.Type ReferenceType {
            get {
                return typeof(T);
            }
        }

        public override UnityEngine.Object Resource {
            get {
                return Value;
            }
            set {
                // The cast throws InvalidCastException for an object that is not a T; null passes
                // through.
                Value = (T)value;
            }
        }
    }
}
