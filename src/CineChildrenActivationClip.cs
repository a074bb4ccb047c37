/*
 * Timeline clip asset that clones its template into a CineChildrenActivationBehaviour playable and
 * stores that playable's behaviour; ClipCaps.None means clips do not blend.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[Serializable]
public class CineChildrenActivationClip : PlayableAsset, ITimelineClipAsset
{
    public CineChildrenActivationBehaviour template = new CineChildrenActivationBehaviour();
    public ClipCaps clipCaps => ClipCaps.None;

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
    {
        var playable = ScriptPlayable<CineChildrenActivationBehaviour>.Create(graph, template);
        // Overwritten on each CreatePlayable call, so it holds the most recently created instance.
        behaviour = playable.GetBehaviour();
        return playable;
    }

    public CineChildrenActivationBehaviour behaviour;
    public GameObject theOwner;
}
