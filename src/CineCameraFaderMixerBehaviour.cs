/*
 * Mixes fader clips into one mask color for the bound CameraGroup each frame. Each weighted clip
 * adds its color scaled by its blending curve, and the most heavily weighted clip supplies the
 * start color.
 */
using UnityEngine;
using UnityEngine.Playables;

public class CineCameraFaderMixerBehaviour : PlayableBehaviour
{
    private readonly Color m_DefaultColor = Color.clear;
    /// <summary>
    /// Kept across frames, so once a start color is recorded, later frames reuse it even when no
    /// input is weighted.
    /// </summary>
    private Color? _startColor = null;
    private CameraGroup m_TrackBinding;

    // NOTE: This function is called at runtime and edit time.  Keep that in mind when setting the values of properties.
    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
        m_TrackBinding = playerData as CameraGroup;
        if (m_TrackBinding == null)
            return;

        var inputCount = playable.GetInputCount();
        Color blendedColor = Color.clear;
        float totalWeight = 0f;
        float greatestWeight = 0f;
        int totalInputs = 0;

        for (int i = 0; i < inputCount; i++)
        {
            float inputWeight = playable.GetInputWeight(i);
            if (inputWeight <= 0)
                continue;
            ScriptPlayable<CineCameraFaderBehaviour> inputPlayable = (ScriptPlayable<CineCameraFaderBehaviour>)playable.GetInput(i);
            CineCameraFaderBehaviour input = inputPlayable.GetBehaviour();

            // The curve is sampled at clip time over clip duration, e.g. 1 s into a 4 s clip
            // samples at 0.25; the mixer weight does not scale the color.
            blendedColor += input.color * input.blending.Evaluate((float)(inputPlayable.GetTime() / inputPlayable.GetDuration()));
            totalWeight += inputWeight;

            // A strict greater-than means that on equal weights the earlier input keeps the start
            // color.
            if (inputWeight > greatestWeight)
            {
                greatestWeight = inputWeight;
                _startColor = input.startColor;
            }

            if (!Mathf.Approximately(inputWeight, 0f))
                totalInputs++;
        }

        // The ?? applies to the whole sum: a null start color makes the sum null, so the mask
        // falls back to clear scaled by one minus the total weight.
        m_TrackBinding.SetMaskColor(_startColor + blendedColor ?? m_DefaultColor * (1 - totalWeight));
    }
}
