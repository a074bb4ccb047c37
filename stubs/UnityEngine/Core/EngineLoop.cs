// Host API of the engine stand-in (no Unity counterpart): the deterministic frame loop, object registry,
// MonoBehaviour messages (OnMouseDown and OnGUI too), coroutines, Invoke and deferred Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public const float DefaultFrameStep = 1f / 30f;

        static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        static readonly List<Component> s_Components = new List<Component>();
        static readonly List<ScriptableObject> s_ScriptableObjects = new List<ScriptableObject>();
        static readonly List<Object> s_Assets = new List<Object>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, double>> s_PendingDestroy = new List<KeyValuePair<Object, double>>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<Component> s_DeferredActivation = new List<Component>();
        static readonly List<Action> s_EndOfFrame = new List<Action>();
        static int s_DeferDepth;
        static int s_AssetDepth;
        static int s_Phase;

        const int PhaseIdle = 0, PhaseStart = 1, PhaseFixed = 2, PhaseUpdate = 3, PhaseCoroutines = 4, PhaseLate = 5, PhaseEndOfFrame = 6;

        class InvokeEntry
        {
            public MonoBehaviour Target;
            public string Method;
            public double Time;
        }

        public static float FrameStep { get; set; } = DefaultFrameStep;

        public static bool QuitRequested { get; internal set; }

        // ---------------------------------------------------------------- frame loop

        public static void RunFrame()
        {
            Time.Advance(FrameStep);
            Input.BeginFrame();
            SceneManager.ProcessPending();
            FlushDeferred();
            s_Phase = PhaseStart;
            foreach (Component c in s_Components.ToArray())
            {
                if (c is MonoBehaviour mb && IsRunnable(mb)) EnsureStarted(mb);
            }
            // FixedUpdate runs exactly once per frame here, whatever FrameStep is; Unity runs it
            // zero or more times per frame to keep a fixed timestep.
            s_Phase = PhaseFixed;
            SendToRunnable("FixedUpdate");
            Collider2D.SendContacts();
            ResumeCoroutines(Coroutine.Wait.FixedUpdate);
            s_Phase = PhaseUpdate;
            SendMouseDown();
            SendToRunnable("Update");
            RunInvokes();
            s_Phase = PhaseCoroutines;
            ResumeCoroutines(null);
            foreach (Component c in s_Components.ToArray())
            {
                if (c.m_Destroyed || !c.m_GameObject.activeInHierarchy) continue;
                if (c is Behaviour b && !b.m_Enabled) continue;
                try
                {
                    c.EngineUpdate();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            s_Phase = PhaseLate;
            SendToRunnable("LateUpdate");
            Rendering.RenderPipelineManager.DoRenderLoop();
            // Each runnable behaviour gets OnGUI once per frame here; Unity calls it several times
            // per frame, once per GUI event such as layout, repaint and input.
            SendOnGUI();
            s_Phase = PhaseEndOfFrame;
            foreach (Action action in s_EndOfFrame.ToArray()) action();
            s_EndOfFrame.Clear();
            ResumeCoroutines(Coroutine.Wait.EndOfFrame);
            // Destroys scheduled through ScheduleDestroy take effect only here, after rendering
            // and OnGUI; Unity carries out Destroy before rendering.
            RunPendingDestroys();
            s_Phase = PhaseIdle;
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++) RunFrame();
        }

        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                RunFrame();
            }
            return condition();
        }

        public static void Reset()
        {
            PlayerPrefs.SaveIfLoaded();
            foreach (GameObject go in s_GameObjects.ToArray())
            {
                if (!go.m_Destroyed && go.m_Transform != null && go.m_Transform.m_Parent == null) DestroyNow(go);
            }
            foreach (ScriptableObject so in s_ScriptableObjects.ToArray()) DestroyNow(so);
            foreach (Object o in s_Assets.ToArray()) o.m_Destroyed = true;
            s_GameObjects.Clear();
            s_Components.Clear();
            s_ScriptableObjects.Clear();
            s_Assets.Clear();
            s_Coroutines.Clear();
            s_PendingDestroy.Clear();
            s_Invokes.Clear();
            s_DeferredActivation.Clear();
            s_EndOfFrame.Clear();
            s_DeferDepth = 0;
            s_AssetDepth = 0;
            s_Phase = PhaseIdle;
            QuitRequested = false;
            Time.ResetAll();
            Input.ResetAll();
            Resources.ResetAll();
            SceneManager.ResetAll();
            PlayerPrefs.Unload();
        }

        // Sends OnApplicationPause(paused) to every live MonoBehaviour, as when the player window loses or regains focus.
        public static void SetApplicationPaused(bool paused)
        {
            Broadcast("OnApplicationPause", paused);
        }

        // Builds objects the way a loaded scene holds them: Awake/OnEnable of everything created inside
        // build run after build returns, so the builder can wire serialized fields first.
        public static void Build(Action build)
        {
            s_DeferDepth++;
            try
            {
                build();
            }
            finally
            {
                s_DeferDepth--;
            }
            FlushDeferred();
        }

        // Builds an asset (a prefab, a data asset): objects created inside are not in any scene, get no
        // messages and are not found by Find*; Instantiate makes live copies of them.
        public static T BuildAsset<T>(Func<T> build) where T : Object
        {
            s_AssetDepth++;
            try
            {
                return build();
            }
            finally
            {
                s_AssetDepth--;
            }
        }

        static void FlushDeferred()
        {
            while (s_DeferDepth == 0 && s_DeferredActivation.Count > 0)
            {
                Component[] list = s_DeferredActivation.ToArray();
                s_DeferredActivation.Clear();
                foreach (Component c in list)
                {
                    if (!c.m_Destroyed && c.m_GameObject != null && c.m_GameObject.activeInHierarchy) ActivateComponent(c);
                }
            }
        }

        // ---------------------------------------------------------------- registry

        internal static void RegisterGameObject(GameObject go)
        {
            if (s_AssetDepth > 0)
            {
                go.m_Asset = true;
                s_Assets.Add(go);
                return;
            }
            go.m_Scene = SceneManager.CreationScene;
            s_GameObjects.Add(go);
        }

        internal static void RegisterComponent(Component c)
        {
            if (c.m_GameObject.m_Asset) return;
            s_Components.Add(c);
        }

        internal static void RegisterScriptableObject(ScriptableObject so)
        {
            if (s_AssetDepth > 0) s_Assets.Add(so);
            else s_ScriptableObjects.Add(so);
        }

        // Turns a live hierarchy into an asset (a prefab registered by the host): out of the scene, no messages.
        internal static void MakeAsset(GameObject root)
        {
            if (root.m_Asset) return;
            List<GameObject> list = new List<GameObject>();
            CollectHierarchy(root, list);
            foreach (GameObject go in list)
            {
                go.m_Asset = true;
                go.m_Scene = null;
                s_GameObjects.Remove(go);
                s_Assets.Add(go);
                foreach (Component c in go.m_Components)
                {
                    s_Components.Remove(c);
                    if (c is MonoBehaviour mb)
                    {
                        StopCoroutines(mb, x => true);
                        CancelInvoke(mb, null);
                    }
                }
            }
        }

        internal static bool IsAsset(Object o) => s_Assets.Contains(o);

        internal static IEnumerable<GameObject> LiveGameObjects()
        {
            return s_GameObjects.Where(g => !g.m_Destroyed).ToArray();
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive, bool includeAssets)
        {
            List<Object> result = new List<Object>();
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                result.AddRange(s_GameObjects.Where(g => !g.m_Destroyed && (includeInactive || g.activeInHierarchy)));
            }
            if (typeof(Component).IsAssignableFrom(type) || type.IsInterface || type == typeof(Object))
            {
                foreach (Component c in s_Components)
                {
                    if (c.m_Destroyed || !type.IsInstanceOfType(c)) continue;
                    if (!includeInactive && !c.m_GameObject.activeInHierarchy) continue;
                    result.Add(c);
                }
            }
            if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
            {
                result.AddRange(s_ScriptableObjects.Where(s => !s.m_Destroyed && type.IsInstanceOfType(s)));
            }
            if (includeAssets)
            {
                foreach (Object a in s_Assets.Concat(Resources.RegisteredAssets()).Distinct().ToArray())
                {
                    if (a.m_Destroyed) continue;
                    if (a is GameObject g)
                    {
                        if (type.IsInstanceOfType(g)) result.Add(g);
                        foreach (Component c in g.m_Components)
                        {
                            if (!c.m_Destroyed && type.IsInstanceOfType(c)) result.Add(c);
                        }
                    }
                    else if (type.IsInstanceOfType(a) && !(a is Component))
                    {
                        result.Add(a);
                    }
                }
            }
            return result.Distinct();
        }

        // ---------------------------------------------------------------- messages

        static readonly Dictionary<(Type, string, int), MethodInfo> s_MethodCache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            var key = (type, name, paramCount);
            if (s_MethodCache.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == paramCount && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null) break;
            }
            s_MethodCache[key] = found;
            return found;
        }

        internal static object Send(Object target, string message, params object[] args)
        {
            MethodInfo m = FindMethod(target.GetType(), message, args.Length);
            if (m == null) return null;
            try
            {
                return m.Invoke(target, args.Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        static bool IsRunnable(MonoBehaviour mb)
        {
            return !mb.m_Destroyed && mb.m_Enabled && mb.m_Awoken && mb.m_EnableSent && mb.m_GameObject.activeInHierarchy;
        }

        static void EnsureStarted(MonoBehaviour mb)
        {
            if (mb.m_Started) return;
            mb.m_Started = true;
            object r = Send(mb, "Start");
            if (r is IEnumerator e && !mb.m_Destroyed) StartCoroutine(mb, e, null);
        }

        static void SendToRunnable(string message)
        {
            foreach (Component c in s_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || !IsRunnable(mb)) continue;
                if (FindMethod(mb.GetType(), message, 0) == null) continue;
                EnsureStarted(mb);
                if (IsRunnable(mb)) Send(mb, message);
            }
        }

        // OnMouseDown: on a left-button press, the behaviours of the collider under the mouse, seen through Camera.main.
        static void SendMouseDown()
        {
            Camera camera = Camera.main;
            if (!Input.GetMouseButtonDown(0) || camera == null) return;
            // Only 3D colliders are hit here; Unity also sends OnMouseDown for 2D colliders.
            if (!Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition), out RaycastHit hit)) return;
            foreach (MonoBehaviour mb in hit.collider.GetComponents<MonoBehaviour>())
            {
                if (IsRunnable(mb)) Send(mb, "OnMouseDown");
            }
        }

        // OnGUI: each runnable behaviour lays out its IMGUI controls anew.
        static void SendOnGUI()
        {
            foreach (Component c in s_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || !IsRunnable(mb) || FindMethod(mb.GetType(), "OnGUI", 0) == null) continue;
                GUILayout.BeginGUI();
                Send(mb, "OnGUI");
            }
        }

        // Sends a message with arguments to every live MonoBehaviour (OnApplicationQuit, OnApplicationPause).
        internal static void Broadcast(string message, params object[] args)
        {
            foreach (Component c in s_Components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.m_Destroyed && mb.m_Awoken) Send(mb, message, args);
            }
        }

        // The component is on a GameObject that is active in the hierarchy: Awake, then OnEnable if enabled.
        internal static void ActivateComponent(Component c)
        {
            if (s_DeferDepth > 0)
            {
                if (!s_DeferredActivation.Contains(c)) s_DeferredActivation.Add(c);
                return;
            }
            if (c is MonoBehaviour mb && !mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Send(mb, "Awake");
                if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy) return;
            }
            if (c is Behaviour b && b.m_Enabled && !b.m_EnableSent && !b.m_Destroyed)
            {
                b.m_EnableSent = true;
                b.EngineOnEnable();
                if (b is MonoBehaviour) Send(b, "OnEnable");
            }
        }

        internal static void EnableBehaviour(Behaviour b)
        {
            ActivateComponent(b);
        }

        internal static void DisableBehaviour(Behaviour b)
        {
            if (!b.m_EnableSent) return;
            b.m_EnableSent = false;
            b.EngineOnDisable();
            if (b is MonoBehaviour) Send(b, "OnDisable");
        }

        static void CollectHierarchy(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform t in go.m_Transform.m_Children.ToArray()) CollectHierarchy(t.m_GameObject, list);
        }

        internal static void ActivateHierarchy(GameObject root)
        {
            List<GameObject> list = new List<GameObject>();
            CollectHierarchy(root, list);
            foreach (GameObject go in list)
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (!c.m_Destroyed && go.activeInHierarchy) ActivateComponent(c);
                }
            }
        }

        internal static void DeactivateHierarchy(GameObject root)
        {
            List<GameObject> list = new List<GameObject>();
            CollectHierarchy(root, list);
            foreach (GameObject go in list)
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c is Behaviour b && !b.m_Destroyed) DisableBehaviour(b);
                    if (c is MonoBehaviour mb) StopCoroutines(mb, x => true);
                }
            }
        }

        // ---------------------------------------------------------------- destruction

        internal static void ScheduleDestroy(Object obj, float t)
        {
            s_PendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + Math.Max(0f, t)));
        }

        static void RunPendingDestroys()
        {
            if (s_PendingDestroy.Count == 0) return;
            var due = s_PendingDestroy.Where(p => p.Value <= Time.s_Time + 1e-6).ToList();
            foreach (var p in due) s_PendingDestroy.Remove(p);
            foreach (var p in due) DestroyNow(p.Key);
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed || obj.m_DestroyPending) return;
            if (obj is GameObject go)
            {
                DestroyGameObject(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                c.m_DestroyPending = true;
                if (c is Behaviour b) DisableBehaviour(b);
                DestroyComponentCore(c);
                c.m_GameObject?.m_Components.Remove(c);
            }
            else if (obj is ScriptableObject so)
            {
                so.m_DestroyPending = true;
                if (so.m_EnableSent)
                {
                    so.m_EnableSent = false;
                    Send(so, "OnDisable");
                }
                Send(so, "OnDestroy");
                so.m_Destroyed = true;
                s_ScriptableObjects.Remove(so);
            }
            else
            {
                obj.m_Destroyed = true;
            }
            s_Assets.Remove(obj);
        }

        static void DestroyComponentCore(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb, x => true);
                CancelInvoke(mb, null);
                if (mb.m_Awoken) Send(mb, "OnDestroy");
            }
            try
            {
                c.EngineOnDestroy();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            c.m_Destroyed = true;
            s_Components.Remove(c);
        }

        static void DestroyGameObject(GameObject root)
        {
            List<GameObject> list = new List<GameObject>();
            CollectHierarchy(root, list);
            foreach (GameObject go in list) go.m_DestroyPending = true;
            foreach (GameObject go in list)
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c is Behaviour b && !b.m_Destroyed) DisableBehaviour(b);
                }
            }
            foreach (GameObject go in list)
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (!c.m_Destroyed) DestroyComponentCore(c);
                }
            }
            Transform t = root.m_Transform;
            if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
            t.m_Parent = null;
            foreach (GameObject go in list)
            {
                go.m_Destroyed = true;
                s_GameObjects.Remove(go);
                s_Assets.Remove(go);
            }
        }

        // ---------------------------------------------------------------- Invoke

        // Runs the action at the end of the current frame, before the coroutines waiting for it.
        internal static void AtEndOfFrame(Action action)
        {
            s_EndOfFrame.Add(action);
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float delay)
        {
            s_Invokes.Add(new InvokeEntry { Target = target, Method = method, Time = Time.s_Time + delay });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            s_Invokes.RemoveAll(i => i.Target == (object)target && (method == null || i.Method == method));
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (e.Time > Time.s_Time + 1e-6) continue;
                s_Invokes.Remove(e);
                if (e.Target.m_Destroyed) continue;
                if (FindMethod(e.Target.GetType(), e.Method, 0) == null)
                {
                    Debug.LogError("Trying to Invoke method: " + e.Target.GetType().Name + "." + e.Method + " couldn't be called.");
                    continue;
                }
                Send(e.Target, e.Method);
            }
        }

        // ---------------------------------------------------------------- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner.m_Destroyed || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
            s_Coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Owner == (object)owner && !c.m_Done && match(c)) Stop(c);
            }
        }

        static void Stop(Coroutine c)
        {
            if (c.m_Done) return;
            c.m_Done = true;
            s_Coroutines.Remove(c);
            if (c.m_Child != null) Stop(c.m_Child);
        }

        static void Finish(Coroutine c)
        {
            c.m_Done = true;
            s_Coroutines.Remove(c);
            Coroutine[] waiters = c.m_Waiters.ToArray();
            c.m_Waiters.Clear();
            foreach (Coroutine w in waiters)
            {
                if (!w.m_Done && w.m_Waiting == c && !w.m_Owner.m_Destroyed) Step(w);
            }
        }

        static void Step(Coroutine c)
        {
            while (true)
            {
                if (c.m_Done) return;
                c.m_Child = null;
                c.m_Waiting = null;
                bool more;
                try
                {
                    more = c.m_Routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                }
                if (c.m_Done) return;
                if (!more)
                {
                    Finish(c);
                    return;
                }
                object y = c.m_Routine.Current;
                c.m_Frame = Time.s_FrameCount;
                c.m_Phase = s_Phase;
                c.m_Waiting = y;
                switch (y)
                {
                    case WaitForSeconds w:
                        c.m_Wait = Coroutine.Wait.Seconds;
                        c.m_Until = Time.s_Time + w.m_Seconds;
                        return;
                    case WaitForEndOfFrame _:
                        c.m_Wait = Coroutine.Wait.EndOfFrame;
                        return;
                    case WaitForFixedUpdate _:
                        c.m_Wait = Coroutine.Wait.FixedUpdate;
                        return;
                    case CustomYieldInstruction cy:
                        if (!KeepWaiting(cy)) continue;
                        c.m_Wait = Coroutine.Wait.Custom;
                        return;
                    case AsyncOperation op:
                        if (op.isDone) continue;
                        c.m_Wait = Coroutine.Wait.Async;
                        return;
                    case Coroutine other:
                        if (other.m_Done) continue;
                        c.m_Wait = Coroutine.Wait.Routine;
                        other.m_Waiters.Add(c);
                        return;
                    case IEnumerator nested:
                        Coroutine child = new Coroutine { m_Owner = c.m_Owner, m_Routine = nested };
                        c.m_Wait = Coroutine.Wait.Routine;
                        c.m_Waiting = child;
                        c.m_Child = child;
                        child.m_Waiters.Add(c);
                        s_Coroutines.Add(child);
                        Step(child);
                        return;
                    default:
                        c.m_Wait = Coroutine.Wait.NextFrame;
                        return;
                }
            }
        }

        static bool KeepWaiting(CustomYieldInstruction cy)
        {
            try
            {
                return cy.keepWaiting;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
        }

        // phaseWait: FixedUpdate or EndOfFrame resume only those; null resumes the others (after Update).
        static void ResumeCoroutines(Coroutine.Wait? phaseWait)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Done) continue;
                if (c.m_Owner.m_Destroyed)
                {
                    Stop(c);
                    continue;
                }
                bool ready;
                bool laterFrame = Time.s_FrameCount > c.m_Frame;
                switch (c.m_Wait)
                {
                    case Coroutine.Wait.EndOfFrame:
                        ready = phaseWait == Coroutine.Wait.EndOfFrame && (laterFrame || c.m_Phase < PhaseEndOfFrame);
                        break;
                    case Coroutine.Wait.FixedUpdate:
                        ready = phaseWait == Coroutine.Wait.FixedUpdate && (laterFrame || c.m_Phase < PhaseFixed);
                        break;
                    case Coroutine.Wait.NextFrame:
                        ready = phaseWait == null && laterFrame;
                        break;
                    case Coroutine.Wait.Seconds:
                        ready = phaseWait == null && laterFrame && Time.s_Time + 1e-5 >= c.m_Until;
                        break;
                    case Coroutine.Wait.Custom:
                        ready = phaseWait == null && laterFrame && !KeepWaiting((CustomYieldInstruction)c.m_Waiting);
                        break;
                    case Coroutine.Wait.Async:
                        ready = phaseWait == null && ((AsyncOperation)c.m_Waiting).isDone;
                        break;
                    default:
                        ready = phaseWait == null && ((Coroutine)c.m_Waiting).m_Done;
                        break;
                }
                if (ready) Step(c);
            }
        }
    }
}
