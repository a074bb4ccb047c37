using System;
using UnityEngine;
using UnityEngine.Timeline;

/// <summary>
/// Maps a cinematic kind to the timeline asset assigned in the inspector.
/// </summary>
public class CinematicsHolder : MiveRix.Singleton<CinematicsHolder> 
{
	[SerializeField]
	public TimelineAsset IntroAsset;
	[SerializeField]
	public TimelineAsset OutroAsset;
	
	/// <summary>
	/// From the specified [cinematicToPlay] asset, this method returns the appropriate [TimelineAsset]
	/// </summary>
	/// <param name="cinematicToPlay"></param>
	public TimelineAsset GetTimelineAssetFor(CineDirectorController.eCinematicToPlay cinematicToPlay)
	{
		// The [TimelineAsset] corresponding to the requested cinematic
		switch (cinematicToPlay)
		{
			case CineDirectorController.eCinematicToPlay.intro:
				return IntroAsset;
			case CineDirectorController.eCinematicToPlay.outro:
				return OutroAsset;
			// Logs a warning and returns null rather than throwing.
			case CineDirectorController.eCinematicToPlay.none:
				Debug.LogWarning("Trying to load a cinematic that is neither an intro nor an outro");
				break;
			default:
				// Any value outside the enum throws.
				throw new ArgumentOutOfRangeException("cinematicToPlay", cinematicToPlay, null);
		}
		return null;
	}
}
