using UnityEngine;
using UnityEngine.Playables;

//compute the final properties of the player defined by its first track
public class CineCameraControllerMixerBehaviour : PlayableBehaviour
{
    CameraGroup _cameraGroup;
    bool hasResetCamera;
    bool skiped;

    LevelBalancing _instanceCurrentLevel;

    public override void OnPlayableCreate(Playable playable)
    {
        base.OnPlayableCreate(playable);

        // When the intro finishes the mixer stops driving the camera; this listener is removed in
        // OnPlayableDestroy.
        ELRENOR.GameEventSystem.Events.introFinished.AddListener(OnCinematicSkipped, this);

        _instanceCurrentLevel = ELRENOR.Singleton<LevelScheduler>.Instance?.CurrentLevel;
    }

    void OnCinematicSkipped()
    {
        skiped = true;

        if (!_cameraGroup)
        {
            _cameraGroup = FindObjectOfType<CameraGroup>();
        }

        // The camera is reset to zoom 1 at the origin only when the intro is the cinematic being
        // played.
        if (_cameraGroup && (int) CineDirectorController.Instance.cinematicToPlay == (int) ECinematic.INTRO)
        {
            _cameraGroup.SetZoom(1f);
            _cameraGroup.SetPosition(Vector2.zero);
        }
    }

    public override void OnPlayableDestroy(Playable playable)
    {
        base.OnPlayableDestroy(playable);
        ELRENOR.GameEventSystem.UnregisterFromAllEvents(this);
    }

    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
        // Once skipped, every later frame leaves the camera as OnCinematicSkipped set it.
        if (skiped)
        {
            return;
        }

        int inputCount = playable.GetInputCount();

        Vector2 blendPosition = Vector3.zero;
        float blendZoom = 0;
        float totalWeight = 0;
        float greatestWeight = 0;
        int sceneToBeSpace = -1;

        int firstWeightPositive = -1;
        bool hasSeveralWeightPositive = false;

        // Records the first input with positive weight and whether any later one is also positive.
        for (int i = 0; i < inputCount; i++)
        {
            float inputWeight = playable.GetInputWeight(i);

            if (inputWeight > 0f && firstWeightPositive >= 0)
            {
                hasSeveralWeightPositive = true;
            }

            if (inputWeight > 0f && firstWeightPositive == -1)
            {
                firstWeightPositive = i;
            }

            var inputPlayable = (ScriptPlayable<CineCameraControllerBehaviour>) playable.GetInput(i);
            CineCameraControllerBehaviour input = inputPlayable.GetBehaviour();

            totalWeight += inputWeight;

            if (inputWeight > greatestWeight)
            {
                sceneToBeSpace = input.sceneIndex;
            }
        }

        // When every weight is zero the index stays -1; totalWeight is then 0 and the camera is
        // reset below.
        var inputPlayableLast = (ScriptPlayable<CineCameraControllerBehaviour>) playable.GetInput(firstWeightPositive);
        CineCameraControllerBehaviour inputLast = inputPlayableLast.GetBehaviour();

        // While overlapping, the blend curves of the earlier clip are evaluated on its fading
        // weight; with default linear curves and weight 0.3 the result is 70% of the way to the
        // next clip.
        if (hasSeveralWeightPositive)
        {
            //get value from next track
            var inputPlayableNext = (ScriptPlayable<CineCameraControllerBehaviour>) playable.GetInput(firstWeightPositive + 1);
            CineCameraControllerBehaviour inputNext = inputPlayableNext.GetBehaviour();

            var lastInputWeight = playable.GetInputWeight(firstWeightPositive);

            var positionBlend = inputLast.positionBlendToNextTrack.Evaluate(1f - lastInputWeight);
            var zoomBlend = inputLast.zoomBlendToNextTrack.Evaluate(1f - lastInputWeight);

            blendPosition = Vector2.Lerp(inputLast.GetPosition(), inputNext.GetPosition(), 1f - positionBlend);
            blendZoom = Mathf.Lerp(inputLast.zoomFactor, inputNext.zoomFactor, 1f - zoomBlend);
        }
        else if (totalWeight > 0f)
        {
            blendPosition += inputLast.GetPosition();
            blendZoom += inputLast.zoomFactor;
        }

        if (!_cameraGroup)
        {
            _cameraGroup = playerData as CameraGroup;
        }

        if (_cameraGroup != null)
        {
            if (totalWeight > 0f)
            {
                _lastSceneIndex = sceneToBeSpace;
                // Partial total weight eases zoom toward 1; with total weight 0.5 and zoom 2 from
                // a single clip this gives 1 - 0.5 + 2 = 2.5.
                _cameraGroup.SetZoom(1f - totalWeight + blendZoom);
                _cameraGroup.SetPosition(blendPosition);
            }
            else
            {
                // With no active clip the camera returns to its neutral zoom and position.
                _cameraGroup.SetZoom(1f);
                _cameraGroup.SetPosition(Vector2.zero);
            }
        }
    }

    int _lastSceneIndex = -1;
}
