/*
 * Timeline clips that store a camera target position, zoom and scene index. The position is
 * resolved against the current cinematic composition. Clips can blend, and the track feeds them to
 * a mixer behaviour bound to a CameraGroup.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using ELRENOR;

[System.Serializable]
public class CineCameraControllerBehaviour : PlayableBehaviour
{
    public Vector2 position;
    public float zoomFactor = 1f;
    public int sceneIndex;

    /// <summary>
    /// Both curves default to falling linearly from 1 to 0 over normalised time.
    /// </summary>
    public AnimationCurve positionBlendToNextTrack = AnimationCurve.Linear(0f, 1f, 1f, 0f);
    public AnimationCurve zoomBlendToNextTrack = AnimationCurve.Linear(0f, 1f, 1f, 0f);

    CineDirectorController _cineDirector;

    public CineDirectorController CineDirector
    {
        get
        {
            // This uses Unity's bool check, so a destroyed director is also searched for again in
            // the scene.
            if (!(bool) _cineDirector)
            {
                _cineDirector = FindObjectOfType<CineDirectorController>();
            }

            return _cineDirector;
        }
    }

    public Vector2 GetPosition()
    {
        CineDirectorController cineDirector = CineDirector;
        // Without a director the result is the origin, not the stored position.
        if (!cineDirector)
        {
            return Vector2.zero;
        }

        CinematicComposition composition = cineDirector.CurrentCinematicComposition();

        if (composition == null)
        {
            return position;
        }

        // Each scene sits one spacing further along x. Position (1, 2) with scene index 2 and
        // spacing 10 gives (21, 2).
        return position + sceneIndex * composition.spacingBetweenLocations * Vector2.right;
    }

    public override void OnGraphStart(Playable playable)
    {
    }
}

[System.Serializable]
public class CineCameraControllerClip : PlayableAsset, ITimelineClipAsset
{
    public CineCameraControllerBehaviour template = new CineCameraControllerBehaviour();

    public ClipCaps clipCaps => ClipCaps.Blending;

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
    {
        var playable = ScriptPlayable<CineCameraControllerBehaviour>.Create(graph, template);
        var instance = playable.GetBehaviour();
        return playable;
    }
}

[TrackColor(0.93f, 0.46f, 0.34f)]
[TrackClipType(typeof(CineCameraControllerClip))]
[TrackBindingType(typeof(CameraGroup))]
public class CineCameraControllerTrack : CustomTrack
{
    public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
    {
        return ScriptPlayable<CineCameraControllerMixerBehaviour>.Create(graph, inputCount);
    }
}
