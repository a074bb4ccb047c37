// Stand-in for UnityEngine.Animator (engine) with AnimatorStateInfo, AnimatorClipInfo, AnimatorCullingMode. Keeps its
// parameters (bools, triggers, floats, ints by name hash; defaults and the `parameters` list come from the controller),
// speed, layer weights and culling mode. With a controller that has states (see RuntimeAnimatorController) it runs a small
// state machine on the frame loop: default state, transitions on conditions/exit time (triggers are consumed), state time,
// animation events, and the StateMachineBehaviours' OnStateEnter/OnStateUpdate/OnStateExit. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Animations;

namespace UnityEngine
{
    public enum AnimatorCullingMode
    {
        AlwaysAnimate = 0,
        CullUpdateTransforms = 1,
        CullCompletely = 2
    }

    public struct AnimatorStateInfo
    {
        internal int m_Name;
        internal int m_FullPath;
        internal float m_NormalizedTime;
        internal float m_Length;
        internal float m_Speed;
        internal bool m_Loop;

        public float normalizedTime => m_NormalizedTime;
        public float length => m_Length;
        public float speed => m_Speed;
        public int fullPathHash => m_FullPath;
        public bool loop => m_Loop;

        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == m_Name || hash == m_FullPath;
        }
    }

    public struct AnimatorClipInfo
    {
        internal AnimationClip m_Clip;
        internal float m_Weight;

        internal AnimatorClipInfo(AnimationClip clip, float weight)
        {
            m_Clip = clip;
            m_Weight = weight;
        }

        public AnimationClip clip => m_Clip;
        public float weight => m_Weight;
    }

    public class Animator : Behaviour
    {
        RuntimeAnimatorController m_Controller;
        // Runtime state is not copied by Instantiate (a clone starts from the controller's defaults, like Unity).
        [NonSerialized] readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        [NonSerialized] readonly Dictionary<int, int> m_Ints = new Dictionary<int, int>();
        [NonSerialized] readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
        [NonSerialized] readonly Dictionary<int, float> m_LayerWeights = new Dictionary<int, float>();
        [NonSerialized] readonly Dictionary<StateMachineBehaviour, StateMachineBehaviour> m_Instances = new Dictionary<StateMachineBehaviour, StateMachineBehaviour>();
        [NonSerialized] AnimatorState m_State;
        [NonSerialized] float m_StateTime;
        [NonSerialized] bool m_Entered;

        public float speed { get; set; } = 1f;

        public AnimatorCullingMode cullingMode { get; set; }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set
            {
                if (ReferenceEquals(m_Controller, value)) return;
                m_Controller = value;
                m_Instances.Clear();
                ResetParameters();
                ResetStateMachine();
            }
        }

        public int parameterCount => Definition?.parameters.Count ?? 0;

        public AnimatorControllerParameter[] parameters => Definition?.parameters.ToArray() ?? new AnimatorControllerParameter[0];

        internal RuntimeAnimatorController Definition => m_Controller != null ? m_Controller.Definition : null;

        // Not a Unity Animator member: true when the controller declares a parameter with this name.
        public bool HasProperty(string name)
        {
            return FindParameter(StringToHash(name)) != null;
        }

        static readonly uint[] s_Crc = BuildCrcTable();

        static uint[] BuildCrcTable()
        {
            var table = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                table[i] = c;
            }
            return table;
        }

        public static int StringToHash(string name)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(name ?? "");
            return (int)Crc32(bytes, 0, bytes.Length);
        }

        // CRC-32 (the one of zlib and PNG) of count bytes from start.
        internal static uint Crc32(byte[] bytes, int start, int count)
        {
            uint crc = 0xFFFFFFFFu;
            for (int i = start; i < start + count; i++)
                crc = s_Crc[(crc ^ bytes[i]) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFFu;
        }

        // Parameters

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        /// <summary>
        /// Any id is stored whether or not the controller declares it, and later reads return it;
        /// Unity warns and ignores a parameter that is not declared.
        /// </summary>
        public void SetTrigger(int id) => m_Bools[id] = true;
        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
        public void ResetTrigger(int id) => m_Bools[id] = false;
        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => m_Bools[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => m_Bools.TryGetValue(id, out bool v) ? v : FindParameter(id)?.defaultBool ?? false;
        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public void SetFloat(int id, float value) => m_Floats[id] = value;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => m_Floats.TryGetValue(id, out float v) ? v : FindParameter(id)?.defaultFloat ?? 0f;
        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);
        public void SetInteger(int id, int value) => m_Ints[id] = value;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => m_Ints.TryGetValue(id, out int v) ? v : FindParameter(id)?.defaultInt ?? 0;

        public void SetLayerWeight(int layerIndex, float weight) => m_LayerWeights[layerIndex] = weight;

        public float GetLayerWeight(int layerIndex) => m_LayerWeights.TryGetValue(layerIndex, out float w) ? w : layerIndex == 0 ? 1f : 0f;

        AnimatorControllerParameter FindParameter(int hash)
        {
            var def = Definition;
            if (def == null) return null;
            foreach (var p in def.parameters)
                if (p.nameHash == hash) return p;
            return null;
        }

        void ResetParameters()
        {
            m_Floats.Clear();
            m_Ints.Clear();
            m_Bools.Clear();
        }

        void ResetStateMachine()
        {
            m_State = null;
            m_StateTime = 0f;
            m_Entered = false;
        }

        // State

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            var result = new List<T>();
            var def = Definition;
            if (def == null) return result.ToArray();
            foreach (var b in def.behaviours)
                if (b is T) result.Add((T)Instance(b));
            foreach (var s in def.states)
                foreach (var b in s.behaviours)
                    if (b is T) result.Add((T)Instance(b));
            return result.ToArray();
        }

        StateMachineBehaviour Instance(StateMachineBehaviour original)
        {
            if (!m_Instances.TryGetValue(original, out var instance))
            {
                instance = Instantiate(original);
                m_Instances[original] = instance;
            }
            return instance;
        }

        AnimationClip StateClip(AnimatorState state)
        {
            return state?.clip != null && m_Controller != null ? m_Controller.ResolveClip(state.clip) : null;
        }

        float StateLength(AnimatorState state)
        {
            var clip = StateClip(state);
            return clip != null && clip.length > 0f ? clip.length : 1f;
        }

        AnimatorStateInfo StateInfo(AnimatorState state)
        {
            var info = new AnimatorStateInfo { m_Speed = speed * (state?.speed ?? 1f), m_Length = 1f };
            if (state == null) return info;
            float len = StateLength(state);
            info.m_Name = StringToHash(state.name);
            info.m_FullPath = StringToHash("Base Layer." + state.name);
            info.m_NormalizedTime = m_StateTime / len;
            info.m_Length = state.speed != 0f ? len / Math.Abs(state.speed) : len;
            info.m_Loop = StateClip(state)?.isLooping ?? false;
            return info;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            // Only layer 0 runs a state machine here. Any other index gives an empty state with
            // length 1, where Unity reports that layer's own state.
            return layerIndex == 0 ? StateInfo(m_State) : StateInfo(null);
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            var clip = layerIndex == 0 ? StateClip(m_State) : null;
            return clip != null ? new[] { new AnimatorClipInfo(clip, 1f) } : new AnimatorClipInfo[0];
        }

        public void Rebind()
        {
            ResetParameters();
            ResetStateMachine();
        }

        public void Update(float deltaTime)
        {
            var def = Definition;
            if (def == null || def.states.Count == 0) return;
            if (!m_Entered)
            {
                m_Entered = true;
                Enter(def.defaultState ?? def.states[0]);
            }
            if (m_State == null) return;
            float from = m_StateTime;
            m_StateTime += deltaTime * speed * m_State.speed;
            StateClip(m_State)?.FireEvents(gameObject, from, m_StateTime, StateInfo(m_State), new AnimatorClipInfo(StateClip(m_State), 1f));
            bool changed = false;
            for (int guard = 0; guard < 8 && m_State != null; guard++)
            {
                var t = FindTransition(def);
                if (t == null) break;
                foreach (var c in t.conditions)
                {
                    var p = FindParameter(StringToHash(c.parameter));
                    if (p != null && p.type == AnimatorControllerParameterType.Trigger) m_Bools[p.nameHash] = false;
                }
                // The switch is instant, with no transition duration, so the destination is
                // current on this same frame. Unity blends instead and keeps reporting the source
                // state until the transition ends.
                Exit(m_State);
                Enter(t.destinationState);
                changed = true;
            }
            if (!changed && m_State != null)
            {
                var info = StateInfo(m_State);
                foreach (var b in StateBehaviours(m_State))
                {
                    b.OnStateUpdate(this, info, 0);
                    b.OnStateUpdate(this, info, 0, default(AnimatorControllerPlayable));
                }
            }
        }

        AnimatorStateTransition FindTransition(RuntimeAnimatorController def)
        {
            foreach (var t in def.anyStateTransitions)
                if (t.destinationState != null && t.destinationState != m_State && TransitionReady(t)) return t;
            foreach (var t in m_State.transitions)
                if (t.destinationState != null && TransitionReady(t)) return t;
            return null;
        }

        bool TransitionReady(AnimatorStateTransition t)
        {
            if (t.conditions.Count == 0 && !t.hasExitTime) return false;
            if (t.hasExitTime && m_StateTime / StateLength(m_State) < t.exitTime) return false;
            foreach (var c in t.conditions)
            {
                int hash = StringToHash(c.parameter);
                var p = FindParameter(hash);
                bool isInt = p != null ? p.type == AnimatorControllerParameterType.Int : !m_Floats.ContainsKey(hash) && m_Ints.ContainsKey(hash);
                float value = isInt ? GetInteger(hash) : GetFloat(hash);
                bool ok;
                switch (c.mode)
                {
                    case AnimatorConditionMode.If: ok = GetBool(hash); break;
                    case AnimatorConditionMode.IfNot: ok = !GetBool(hash); break;
                    case AnimatorConditionMode.Greater: ok = value > c.threshold; break;
                    case AnimatorConditionMode.Less: ok = value < c.threshold; break;
                    case AnimatorConditionMode.Equals: ok = GetInteger(hash) == (int)c.threshold; break;
                    case AnimatorConditionMode.NotEqual: ok = GetInteger(hash) != (int)c.threshold; break;
                    default: ok = false; break;
                }
                if (!ok) return false;
            }
            return true;
        }

        List<StateMachineBehaviour> StateBehaviours(AnimatorState state)
        {
            var list = new List<StateMachineBehaviour>();
            foreach (var b in state.behaviours) if (b != null) list.Add(Instance(b));
            var def = Definition;
            if (def != null) foreach (var b in def.behaviours) if (b != null) list.Add(Instance(b));
            return list;
        }

        void Enter(AnimatorState state)
        {
            m_State = state;
            m_StateTime = 0f;
            if (state == null) return;
            var info = StateInfo(state);
            foreach (var b in StateBehaviours(state))
            {
                b.OnStateEnter(this, info, 0);
                b.OnStateEnter(this, info, 0, default(AnimatorControllerPlayable));
            }
        }

        void Exit(AnimatorState state)
        {
            var info = StateInfo(state);
            foreach (var b in StateBehaviours(state))
            {
                b.OnStateExit(this, info, 0);
                b.OnStateExit(this, info, 0, default(AnimatorControllerPlayable));
            }
        }

        internal override void EngineUpdate()
        {
            Update(Time.deltaTime);
        }

        internal override void EngineOnDisable()
        {
            if (m_Controller == null) return;
            ResetParameters();
            ResetStateMachine();
        }
    }
}
