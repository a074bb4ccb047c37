/*
 * Timeline clip asset that builds a CineCameraShakerBehaviour playable from its serialized
 * template; ClipCaps.None gives clips no blending, looping or extrapolation features.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[System.Serializable]
public class CineCameraShakerClip : PlayableAsset, ITimelineClipAsset
{
	public CineCameraShakerBehaviour template = new CineCameraShakerBehaviour();
	public ClipCaps clipCaps => ClipCaps.None;


	public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
	{
		// Create clones the template, so each playable gets its own behaviour instance.
		var playable = ScriptPlayable<CineCameraShakerBehaviour>.Create(graph, template);
		CineCameraShakerBehaviour clone = playable.GetBehaviour();

		return playable;
	}
}
