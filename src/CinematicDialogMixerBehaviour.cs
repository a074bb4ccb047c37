/*
 * Hands the track's bound character to each dialog clip's behaviour. Each frame, any behaviour
 * still without a character receives playerData cast to CharacterBehaviour, which is null when the
 * binding is another type.
 */
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;


public class CinematicDialogMixerBehaviour : PlayableBehaviour
{
	CinematicDialogBehaviour lastActiveInput;

	public override void ProcessFrame (Playable playable, FrameData info, object playerData)
	{
		int inputCount = playable.GetInputCount ();

		for (int i = 0; i < inputCount; i++)
		{
			float inputWeight = playable.GetInputWeight(i);

			ScriptPlayable<CinematicDialogBehaviour> inputPlayable = (ScriptPlayable<CinematicDialogBehaviour>)playable.GetInput(i);
			CinematicDialogBehaviour input = inputPlayable.GetBehaviour ();
			// Assigned only while empty, so a behaviour keeps the first character it received.
			if (input.characterBehaviour == null)
				input.characterBehaviour = playerData as CharacterBehaviour;
		}
	}
}
