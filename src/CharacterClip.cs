/*
 * A timeline clip asset that creates no playable of its own, with a behaviour that takes the
 * CharacterBehaviour bound to its track.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

public class CharacterClip : PlayableAsset, ITimelineClipAsset
{
    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
    {
        return Playable.Null;
    }

    public virtual ClipCaps clipCaps => ClipCaps.None;
}

public class CharacterPlayableBehaviour : PlayableBehaviour
{
    [HideInInspector]
    public CharacterBehaviour characterBehaviour;

    /// <summary>
    /// The cast gives null when playerData is not a CharacterBehaviour, so the lookup is tried
    /// again on each frame until it succeeds.
    /// </summary>
    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
        if (characterBehaviour == null)
        {
            characterBehaviour = playerData as CharacterBehaviour;
        }
    }
}
