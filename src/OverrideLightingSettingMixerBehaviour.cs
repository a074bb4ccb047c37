/*
 * Each frame, sums every clip's light setting, weighted by its input weight, into a value that
 * starts at LightValues.Zero. It then applies that sum as the lighting override. Destroying the
 * playable resets the override.
 */
using UnityEngine;
using UnityEngine.Playables;

public class OverrideLightingSettingMixerBehaviour : PlayableBehaviour
{
	public override void OnPlayableDestroy(Playable playable)
	{
		LightingSettings.ResetOverrideLightSetting();
		base.OnPlayableDestroy(playable);
	}

	public override void ProcessFrame(Playable playable, FrameData info, object playerData)
	{
		int inputs = playable.GetInputCount();
		LightValues settings = LightValues.Zero;
		
		for (int i = 0; i < inputs; i++)
		{
			float inputWeight = playable.GetInputWeight(i);
			ScriptPlayable<OverrideLightingSettingBehaviour> inputPlayable = (ScriptPlayable<OverrideLightingSettingBehaviour>)playable.GetInput(i);
			OverrideLightingSettingBehaviour input = inputPlayable.GetBehaviour();
			
			// Use the above variables to process each frame of this playable.
			if (playable.GetPlayState() == PlayState.Playing)
			{
				settings.Add(input.LightSetting, inputWeight);
			}
		}
		
		// Applied every frame; if the graph is not playing, nothing was added and the zero value
		// is applied.
		LightingSettings.ApplyLightSetting(settings, true);
	}
}
