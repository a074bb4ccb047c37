/*
 * Shows a balloon above the bound character while a station balloon clip is fully weighted, and
 * closes it when none is. If the active clip has station parameters it gets a station balloon,
 * otherwise a service balloon if a service is set.
 */
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;

public class CineStationBalloonMixerBehaviour : PlayableBehaviour
{
	public		Balloon		currentBalloon;

	public override void ProcessFrame(Playable playable, FrameData info, object playerData)
	{
		int inputCount = playable.GetInputCount ();
		CharacterBehaviour characterBehaviour = playerData as CharacterBehaviour;
		CineStationBalloonBehaviour activePlayable = null;
		for (int i = 0; i < inputCount; i++)
		{
			float inputWeight = playable.GetInputWeight(i);
			ScriptPlayable<CineStationBalloonBehaviour> inputPlayable = (ScriptPlayable<CineStationBalloonBehaviour>)playable.GetInput(i);
			CineStationBalloonBehaviour input = inputPlayable.GetBehaviour ();

			// Exact comparison: during a blend no clip counts as active, and if several have
			// weight 1 the highest index wins.
			if (inputWeight == 1)
			{
				activePlayable = input;
			}
		}

		// A new balloon is only created while none is held, so a clip that directly follows
		// another keeps the existing balloon.
		if (activePlayable != null && currentBalloon == null)
		{
			if (activePlayable.stationParameters != null)
			{
				currentBalloon = BalloonManager.Instance.CreateStationBalloon(characterBehaviour.Character.GetBalloonAnchorPosition(), activePlayable.stationParameters);
			}
			else if (activePlayable.serviceParameters)
			{
				currentBalloon = BalloonManager.Instance.CreateServiceBalloon(characterBehaviour.Character.GetBalloonAnchorPosition(), activePlayable.serviceParameters, activePlayable.overrideServiceBalloon);
			}
		}
		else if (currentBalloon != null && activePlayable == null)
		{
			currentBalloon.Close();
		}
	}
}
