/*
 * Runs a one-time mood action for the bound character when a mood clip plays in play mode. It
 * either sends a heart effect from the nearest station customer point to the character's balloon
 * anchor, or checks the character out. For a heart, the mood only rises once the heart arrives.
 * The hasProcessed flag keeps each playable instance from acting more than once.
 */
using System;
using ELRENOR;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;

[Serializable]
public class CineMoodClipBehaviour : CharacterPlayableBehaviour
{
	public GameObjectByPath		sourceStation;
	public eMoodClipAction		moodClipAction;
	/// <summary>
	/// Set after the first frame that runs the action, so repeated ProcessFrame calls while the
	/// clip stays active do nothing more.
	/// </summary>
	private bool				hasProcessed;
	
	public override void OnGraphStart(Playable playable)
	{
	}

	public override void ProcessFrame(Playable playable, FrameData info, object playerData)
	{
		base.ProcessFrame(playable, info, playerData);
		// Skipped in edit mode and while no character behaviour is available, so the action waits
		// for a frame that has both.
		if (characterBehaviour && Application.isPlaying && !hasProcessed)
		{
			if (moodClipAction == eMoodClipAction.getHeartFromStation)
			{
				Station station = sourceStation.Get().GetComponent<Station>();
				if (station)
				{
					// Both ends are converted from world space into the heart VFX canvas rect: the
					// start from the station's customer point nearest the character, the end from
					// the balloon anchor.
					Vector2 heartStart = Singleton<PlaneProj>.Instance.WorldToRect(station.customerPoints.NearestWorldPoint(characterBehaviour.transformCached.position).WorldPosition, Singleton<VFXManager>.Instance.heartVFXCanvas);
					Vector2 heartEnd = Singleton<PlaneProj>.Instance.WorldToRect(characterBehaviour.Character.GetBalloonAnchorPosition(), Singleton<VFXManager>.Instance.heartVFXCanvas);
					// Mood increase and mood UI notification run in the completion callback, when
					// the heart lands, not on the frame the clip starts.
					Singleton<VFXManager>.Instance.PopHeart(  false, heartStart, heartEnd, 1, false, null, () =>
					{
						characterBehaviour.GetComponent<TutorialMood>().IncreaseMood();
						characterBehaviour.gameObject.GetComponent<CustomerMoodUI>().OnHeartArrivedOnMoodUI();
					});
				}
				else
				{
					Debug.LogWarning(sourceStation.gameobjectName + "has no Station component");
				}
			}
			else if (moodClipAction == eMoodClipAction.chekout)
			{
				characterBehaviour.GetComponent<TutorialMood>().Checkout();
			}
			// Also set when the station lookup fails, so a missing Station component is warned
			// about once, not every frame.
			hasProcessed = true;
		}
	}

	[Serializable]
	public enum eMoodClipAction
	{
		chekout,
		getHeartFromStation,
	}
}
