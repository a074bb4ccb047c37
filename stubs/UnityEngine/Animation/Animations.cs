// Stand-in for UnityEngine.Animations (engine): AnimatorControllerPlayable (handed to StateMachineBehaviour callbacks),
// AnimationClipPlayable (a playable holding a clip) and AnimationPlayableOutput (an output with a target Animator and a weight).
// Nothing is sampled or drawn.
using System;
using UnityEngine.Playables;

namespace UnityEngine.Animations
{
    public struct AnimatorControllerPlayable : IPlayable
    {
        internal PlayableNode m_Node;

        public static AnimatorControllerPlayable Null => default(AnimatorControllerPlayable);

        public PlayableHandle GetHandle() => new PlayableHandle(m_Node);

        public static implicit operator Playable(AnimatorControllerPlayable playable) => new Playable(playable.m_Node);
    }

    public struct AnimationClipPlayable : IPlayable
    {
        internal PlayableNode m_Node;

        internal AnimationClipPlayable(PlayableNode node)
        {
            m_Node = node;
        }

        public static AnimationClipPlayable Create(PlayableGraph graph, AnimationClip clip)
        {
            if (!graph.IsValid()) return default(AnimationClipPlayable);
            var node = graph.m_Data.AddNode(typeof(AnimationClipPlayable), 0);
            node.userObject = clip;
            if (clip != null && clip.length > 0) node.duration = clip.length;
            return new AnimationClipPlayable(node);
        }

        public PlayableHandle GetHandle() => new PlayableHandle(m_Node);

        public static implicit operator Playable(AnimationClipPlayable playable) => new Playable(playable.m_Node);

        public static explicit operator AnimationClipPlayable(Playable playable)
        {
            if (playable.m_Node != null && playable.m_Node.type != typeof(AnimationClipPlayable)) throw new InvalidCastException("Can't convert Playable to AnimationClipPlayable.");
            return new AnimationClipPlayable(playable.m_Node);
        }
    }

    public struct AnimationPlayableOutput : IPlayableOutput
    {
        internal OutputData m_Data;

        internal AnimationPlayableOutput(OutputData data)
        {
            m_Data = data;
        }

        public static AnimationPlayableOutput Null => default(AnimationPlayableOutput);

        public static AnimationPlayableOutput Create(PlayableGraph graph, string name, Animator target)
        {
            if (!graph.IsValid()) return Null;
            var data = graph.AddOutput(typeof(AnimationPlayableOutput), name);
            data.target = target;
            return new AnimationPlayableOutput(data);
        }

        public PlayableOutputHandle GetHandle() => new PlayableOutputHandle(m_Data);

        public static implicit operator PlayableOutput(AnimationPlayableOutput output) => new PlayableOutput(output.m_Data);

        public static explicit operator AnimationPlayableOutput(PlayableOutput output)
        {
            if (output.m_Data != null && output.m_Data.type != typeof(AnimationPlayableOutput)) throw new InvalidCastException("Can't convert PlayableOutput to AnimationPlayableOutput.");
            return new AnimationPlayableOutput(output.m_Data);
        }
    }
}
