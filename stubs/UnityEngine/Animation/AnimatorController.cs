// Stand-in for UnityEngine.RuntimeAnimatorController, AnimatorOverrideController, StateMachineBehaviour,
// AnimatorControllerParameter(+Type) (engine). The controller asset is built by the host in code, like the editor's
// AnimatorController: AddParameter, AddState(name, clip) -> AnimatorState (AddTransition, AddStateMachineBehaviour<T>),
// AddAnyStateTransition, defaultState, `behaviours` (state-machine-level behaviours: called for every state), `clips`.
// AnimatorState / AnimatorStateTransition / AnimatorCondition(Mode) mirror UnityEditor.Animations and exist only for hosts.
using System;
using System.Collections.Generic;
using UnityEngine.Animations;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; } = "";
        public int nameHash => Animator.StringToHash(name);
        public AnimatorControllerParameterType type { get; set; }
        public float defaultFloat { get; set; }
        public int defaultInt { get; set; }
        public bool defaultBool { get; set; }
    }

    public enum AnimatorConditionMode
    {
        If = 1,
        IfNot = 2,
        Greater = 3,
        Less = 4,
        Equals = 6,
        NotEqual = 7
    }

    public class AnimatorCondition
    {
        public AnimatorConditionMode mode;
        public string parameter;
        public float threshold;
    }

    public class AnimatorStateTransition
    {
        public AnimatorState destinationState;
        public bool hasExitTime;
        public float exitTime = 1f;
        public readonly List<AnimatorCondition> conditions = new List<AnimatorCondition>();

        public void AddCondition(AnimatorConditionMode mode, float threshold, string parameter)
        {
            conditions.Add(new AnimatorCondition { mode = mode, threshold = threshold, parameter = parameter });
        }
    }

    public class AnimatorState
    {
        public string name;
        public AnimationClip clip;
        public float speed = 1f;
        public readonly List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        public readonly List<AnimatorStateTransition> transitions = new List<AnimatorStateTransition>();

        public AnimatorStateTransition AddTransition(AnimatorState destinationState)
        {
            var t = new AnimatorStateTransition { destinationState = destinationState };
            transitions.Add(t);
            return t;
        }

        public T AddStateMachineBehaviour<T>() where T : StateMachineBehaviour
        {
            T b = ScriptableObject.CreateInstance<T>();
            behaviours.Add(b);
            return b;
        }
    }

    public class RuntimeAnimatorController : Object
    {
        public readonly List<AnimationClip> clips = new List<AnimationClip>();
        public readonly List<AnimatorControllerParameter> parameters = new List<AnimatorControllerParameter>();
        public readonly List<AnimatorState> states = new List<AnimatorState>();
        public readonly List<AnimatorStateTransition> anyStateTransitions = new List<AnimatorStateTransition>();
        public readonly List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        public AnimatorState defaultState;

        internal virtual RuntimeAnimatorController Definition => this;

        internal virtual AnimationClip ResolveClip(AnimationClip clip) => clip;

        public AnimatorControllerParameter AddParameter(string name, AnimatorControllerParameterType type)
        {
            var p = new AnimatorControllerParameter { name = name, type = type };
            parameters.Add(p);
            return p;
        }

        public AnimatorState AddState(string name, AnimationClip clip = null)
        {
            var s = new AnimatorState { name = name, clip = clip };
            states.Add(s);
            if (defaultState == null) defaultState = s;
            return s;
        }

        public AnimatorStateTransition AddAnyStateTransition(AnimatorState destinationState)
        {
            var t = new AnimatorStateTransition { destinationState = destinationState };
            anyStateTransitions.Add(t);
            return t;
        }
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        readonly Dictionary<AnimationClip, AnimationClip> m_Overrides = new Dictionary<AnimationClip, AnimationClip>();

        public AnimatorOverrideController()
        {
        }

        public AnimatorOverrideController(RuntimeAnimatorController controller)
        {
            runtimeAnimatorController = controller;
        }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public AnimationClip this[AnimationClip originalClip]
        {
            // A clip with no override reads back as null here. Unity's indexer returns the
            // original clip when no override is set.
            get { return originalClip != null && m_Overrides.TryGetValue(originalClip, out var c) ? c : null; }
            set
            {
                if (originalClip == null) return;
                if (value == null) m_Overrides.Remove(originalClip);
                else m_Overrides[originalClip] = value;
            }
        }

        public AnimationClip this[string name]
        {
            // Names are looked up in the definition's clips and then in its state clips. Unity
            // matches only the original clips of the controller.
            get { return this[FindOriginal(name)]; }
            set { this[FindOriginal(name)] = value; }
        }

        AnimationClip FindOriginal(string name)
        {
            var def = Definition;
            if (def == null) return null;
            foreach (var c in def.clips) if (c != null && c.name == name) return c;
            foreach (var s in def.states) if (s.clip != null && s.clip.name == name) return s.clip;
            return null;
        }

        internal override RuntimeAnimatorController Definition => runtimeAnimatorController != null ? runtimeAnimatorController.Definition : null;

        internal override AnimationClip ResolveClip(AnimationClip clip)
        {
            clip = runtimeAnimatorController != null ? runtimeAnimatorController.ResolveClip(clip) : clip;
            return clip != null && m_Overrides.TryGetValue(clip, out var c) ? c : clip;
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, AnimatorControllerPlayable controller)
        {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, AnimatorControllerPlayable controller)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, AnimatorControllerPlayable controller)
        {
        }
    }
}
