/*
 * Clip asset that builds its playable from the serialized template behaviour and stores the
 * created playable and behaviour in hidden fields.
 */
using System;
using ELRENOR;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[Serializable]
public class CineMoodClipClip : CharacterClip
{
	[HideInInspector]
	public Playable thePlayable;
	[HideInInspector]
	public CineMoodClipBehaviour behaviour;
	public CineMoodClipBehaviour template =  new CineMoodClipBehaviour ();
	
	public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
	{
		var playable = ScriptPlayable<CineMoodClipBehaviour>.Create (graph, template);
		// Both fields hold only the latest creation, so rebuilding the graph overwrites them.
		behaviour = playable.GetBehaviour ();
		thePlayable = playable;
		return playable;
	}
}
