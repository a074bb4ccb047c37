/*
 * Records the bound transform and the last clip's behaviour each frame. When the playable is
 * destroyed in play mode, it applies that clip's flags once more through TriggerOnEnd.
 */
using UnityEngine;
using UnityEngine.Playables;

public class CineChildrenActivationMixerBehaviour : PlayableBehaviour
{
    private Transform _theTransform;
    private CineChildrenActivationBehaviour _lastInput;

    public override void OnPlayableDestroy(Playable playable)
    {
        if (!Application.isPlaying)
        {
            return;
        }

        _lastInput.TriggerOnEnd(_theTransform);

        base.OnPlayableDestroy(playable);
    }

    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
        _theTransform = playerData as Transform;

        // The last input is the highest-indexed clip regardless of weight, so the track needs at
        // least one clip.
        ScriptPlayable<CineChildrenActivationBehaviour> inputPlayable = (ScriptPlayable<CineChildrenActivationBehaviour>)playable.GetInput(playable.GetInputCount() - 1);
        _lastInput = inputPlayable.GetBehaviour();
    }
}
