/*
 * Keeps the bound Character's PreventBalloonTellStoryFadeOut true while any clip on the track has
 * weight above zero, and false otherwise. The property is written only when its value has to
 * change, so unchanged frames leave it alone.
 */
using UnityEngine;
using UnityEngine.Playables;

public class CinePreventBalloonHidePlayableMixerBehaviour : PlayableBehaviour
{
	public override void ProcessFrame(Playable playable, FrameData info, object playerData)
	{
		Character track = playerData as Character;

		// Does nothing when no Character is bound to the track.
		if (!track)
			return;

		int inputs = playable.GetInputCount();

		bool atLeastOneIsPlaying = false;
		for (int i = 0; i < inputs; i++)
		{
			float inputWeight = playable.GetInputWeight(i);
			ScriptPlayable<CinePreventBalloonHidePlayableBehaviour> inputPlayable = (ScriptPlayable<CinePreventBalloonHidePlayableBehaviour>)playable.GetInput(i);
			CinePreventBalloonHidePlayableBehaviour input = inputPlayable.GetBehaviour();
			
			// Use the above variables to process each frame of this playable.
			if (inputWeight > 0f)
			{
				atLeastOneIsPlaying = true;
			}
		}

		if (atLeastOneIsPlaying && !track.PreventBalloonTellStoryFadeOut)
		{
			track.PreventBalloonTellStoryFadeOut = true;
		}
		// A track with no inputs counts as nothing playing, so it clears the flag.
		if (!atLeastOneIsPlaying && track.PreventBalloonTellStoryFadeOut)
		{
			track.PreventBalloonTellStoryFadeOut = false;
		}
	}
}
