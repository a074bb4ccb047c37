// Stand-in for UnityEngine.GameObject (engine): components, activation, tags, layers, scene membership, Find.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal int m_Layer;
        internal string m_Tag = "Untagged";
        internal SceneData m_Scene;
        internal bool m_Asset;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, null)
        {
        }

        public GameObject(string name, params Type[] components)
        {
            m_Name = name ?? "";
            bool rect = components != null && components.Contains(typeof(RectTransform));
            EngineLoop.RegisterGameObject(this);
            Transform t = rect ? new RectTransform() : new Transform();
            AttachComponent(t);
            m_Transform = t;
            if (components != null)
            {
                foreach (Type type in components)
                {
                    if (type != typeof(RectTransform) && type != typeof(Transform)) AddComponent(type);
                }
            }
        }

        // Internal constructor for clones: no transform, no registration of messages yet.
        internal GameObject(string name, bool bare)
        {
            m_Name = name ?? "";
            EngineLoop.RegisterGameObject(this);
        }

        internal void AttachComponent(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
            EngineLoop.RegisterComponent(c);
        }

        public Transform transform => m_Transform;

        public GameObject gameObject => this;

        public Scene scene => m_Scene != null ? new Scene(m_Scene) : default(Scene);

        public int layer
        {
            get { return m_Layer; }
            // This stub stores any int, whereas Unity accepts only layers 0 to 31 and logs an
            // error otherwise.
            set { m_Layer = value; }
        }

        public string tag
        {
            get { return m_Tag; }
            // This stub accepts any string and turns null or empty into Untagged, whereas Unity
            // throws for a tag not defined in the tag manager.
            set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        public bool CompareTag(string tag)
        {
            return m_Tag == tag;
        }

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed) return false;
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_Destroyed || m_ActiveSelf == value) return;
            bool parentActive = m_Transform.m_Parent == null || m_Transform.m_Parent.m_GameObject.activeInHierarchy;
            m_ActiveSelf = value;
            if (!parentActive || m_Asset) return;
            if (value) EngineLoop.ActivateHierarchy(this);
            else EngineLoop.DeactivateHierarchy(this);
        }

        internal void SetSceneRecursive(SceneData scene)
        {
            m_Scene = scene;
            foreach (Transform c in m_Transform.m_Children) c.m_GameObject.SetSceneRecursive(scene);
        }

        // AddComponent

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (m_Destroyed) return null;
            if (componentType == typeof(Transform)) return null;
            if (componentType == typeof(RectTransform))
            {
                if (m_Transform is RectTransform) return null;
                RectTransform rt = new RectTransform();
                m_Transform.ReplaceWith(rt);
                return rt;
            }
            if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
            {
                Debug.LogError("Cannot add component of type " + componentType.Name);
                return null;
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (t != null && t != componentType && !t.IsAbstract && GetComponent(t) == null) AddComponent(t);
                }
            }
            // This stub does not check DisallowMultipleComponent, so it adds a second instance
            // where Unity refuses one.
            Component c = (Component)Activator.CreateInstance(componentType, true);
            if (c is MonoBehaviour) Cloner.FillSerializedDefaults(c);
            AttachComponent(c);
            if (!m_Asset && activeInHierarchy) EngineLoop.ActivateComponent(c);
            return c;
        }

        // GetComponent family

        internal static bool Matches(Component c, Type type)
        {
            return !c.m_Destroyed && type.IsInstanceOfType(c);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (Matches(c, type)) return c;
            }
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && c.GetType().Name == type) return c;
            }
            return null;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public Component[] GetComponents(Type type)
        {
            return m_Components.Where(c => Matches(c, type)).ToArray();
        }

        public T[] GetComponents<T>()
        {
            return m_Components.Where(c => Matches(c, typeof(T))).Cast<T>().ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponents<T>());
        }

        internal void CollectInChildren(Type type, bool includeInactive, List<Component> results, bool firstOnly)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in m_Components)
            {
                if (Matches(c, type))
                {
                    results.Add(c);
                    if (firstOnly) return;
                }
            }
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                child.m_GameObject.CollectInChildren(type, includeInactive, results, firstOnly);
                if (firstOnly && results.Count > 0) return;
            }
        }

        public Component GetComponentInChildren(Type type)
        {
            return GetComponentInChildren(type, false);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            List<Component> list = new List<Component>();
            CollectInChildren(type, includeInactive, list, true);
            return list.Count > 0 ? list[0] : null;
        }

        public T GetComponentInChildren<T>()
        {
            return (T)(object)GetComponentInChildren(typeof(T), false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component[] GetComponentsInChildren(Type type)
        {
            return GetComponentsInChildren(type, false);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> list = new List<Component>();
            CollectInChildren(type, includeInactive, list, false);
            return list.ToArray();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren(typeof(T), false).Cast<T>().ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        public void GetComponentsInChildren<T>(List<T> results)
        {
            GetComponentsInChildren(false, results);
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInChildren<T>(includeInactive));
        }

        internal List<Component> CollectInParent(Type type, bool includeInactive, bool firstOnly)
        {
            List<Component> list = new List<Component>();
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                GameObject go = t.m_GameObject;
                if (!includeInactive && !go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components)
                {
                    if (Matches(c, type))
                    {
                        list.Add(c);
                        if (firstOnly) return list;
                    }
                }
            }
            return list;
        }

        public Component GetComponentInParent(Type type)
        {
            return CollectInParent(type, false, true).FirstOrDefault();
        }

        public T GetComponentInParent<T>()
        {
            return (T)(object)CollectInParent(typeof(T), false, true).FirstOrDefault();
        }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            return (T)(object)CollectInParent(typeof(T), includeInactive, true).FirstOrDefault();
        }

        public Component[] GetComponentsInParent(Type type)
        {
            return CollectInParent(type, false, false).ToArray();
        }

        public T[] GetComponentsInParent<T>()
        {
            return CollectInParent(typeof(T), false, false).Cast<T>().ToArray();
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            return CollectInParent(typeof(T), includeInactive, false).Cast<T>().ToArray();
        }

        // Static finders

        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.Contains("/"))
            {
                bool rooted = name.StartsWith("/");
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string first = slash < 0 ? path : path.Substring(0, slash);
                string rest = slash < 0 ? null : path.Substring(slash + 1);
                foreach (GameObject go in EngineLoop.LiveGameObjects())
                {
                    if (go.m_Transform.m_Parent != null && rooted) continue;
                    if (go.m_Name != first || !go.activeInHierarchy) continue;
                    if (rest == null) return go;
                    Transform found = go.m_Transform.Find(rest);
                    if (found != null && found.m_GameObject.activeInHierarchy) return found.m_GameObject;
                }
                return null;
            }
            foreach (GameObject go in EngineLoop.LiveGameObjects())
            {
                if (go.m_Name == name && go.activeInHierarchy) return go;
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return FindGameObjectsWithTag(tag).FirstOrDefault();
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // An undefined tag gives an empty array in this stub, whereas Unity throws.
            return EngineLoop.LiveGameObjects().Where(g => g.m_Tag == tag && g.activeInHierarchy).ToArray();
        }
    }
}
