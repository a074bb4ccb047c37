/*
 * Per-clip data for the station balloon track: the station or service to show and an optional
 * service balloon override.
 */
using System;
using ELRENOR;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;

[Serializable]
public class CineStationBalloonBehaviour : CharacterPlayableBehaviour
{
	public StationParameters	stationParameters;
	public Service				serviceParameters;
	public ServiceBalloon 		overrideServiceBalloon;
	
	public override void OnGraphStart(Playable playable)
	{
	}
}
