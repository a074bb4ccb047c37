/*
 * Timeline clip asset producing a CineCharacterExpressionBehaviour playable cloned from its
 * serialized template; ClipCaps.All allows clip blending, so the mixer can see two weighted inputs
 * at once.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[System.Serializable]
public class CineCharacterExpressionClip : PlayableAsset, ITimelineClipAsset
{
    public CineCharacterExpressionBehaviour template = new CineCharacterExpressionBehaviour();
    public ClipCaps clipCaps => ClipCaps.All;


    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
    {
        var playable = ScriptPlayable<CineCharacterExpressionBehaviour>.Create(graph, template);
        CineCharacterExpressionBehaviour clone = playable.GetBehaviour();

        return playable;
    }
}
