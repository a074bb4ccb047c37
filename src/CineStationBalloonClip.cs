/*
 * Clip asset whose station and service references point into the scene and are resolved each time
 * a playable is created.
 */
using System;
using ELRENOR;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[Serializable]
public class CineStationBalloonClip : CharacterClip
{
	public ExposedReference<StationParameters> stationParameters;
	public ExposedReference<Service> serviceParameters;
		
	public CineStationBalloonBehaviour template = new CineStationBalloonBehaviour();

	public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
	{
		var playable = ScriptPlayable<CineStationBalloonBehaviour>.Create(graph, template);
		CineStationBalloonBehaviour clone = playable.GetBehaviour();
		// Each ExposedReference is resolved through the graph's resolver and written onto the
		// created behaviour, replacing whatever the template held.
		clone.stationParameters = stationParameters.Resolve(graph.GetResolver());
		clone.serviceParameters = serviceParameters.Resolve(graph.GetResolver());
		
		return playable;
	}
}
