/*
 * Dialog balloon that offers the tutorial. Accepting swaps the shared director's timeline for
 * timelineAsset and plays it, while declining only raises events. Both choices raise
 * dialogSkipped.
 */
using static ELRENOR.GameEventSystem;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

/// <summary>
/// Tutorial balloon that starts the tutorial timeline when accepted
/// </summary>
public class TutorialBalloon : DialogBalloon
{
    [SerializeField]
    private Vector2 textOffset;
    public TimelineAsset timelineAsset;

    /// <summary>
    /// This replaces the base OnEnable without calling it. FitToText is called by name after 0.05
    /// seconds.
    /// </summary>
    protected override void OnEnable()
    {
        Invoke("FitToText", .05f);
        zPosition = zPositionEnum.overCharacter;
        Events.tutorialBalloonOpened.Invoke();
    }

    protected override Vector2 TextOffset()
    {
        return textOffset;
    }

    public void OnYesButtonPressed()
    {
        // The director is stopped before its asset is swapped, and its tracks are rebound to the
        // new timeline before playback starts at 0.15 seconds.
        CineDirectorController.Instance.Director.Stop();
        CineDirectorController.Instance.Director.playableAsset = timelineAsset;
        CineDirectorController.Instance.RebindTracks();
        CineDirectorController.Instance.Director.time = 0.15f;
        CineDirectorController.Instance.Director.Play();
        Events.dialogSkipped.Invoke();
        Events.tutorialStarted.Invoke();
    }

    public void OnNoButtonPressed()
    {
        Events.dialogSkipped.Invoke();
        Events.tutorialNotStarted.Invoke();
    }

    /// <summary>
    /// Because this uses new rather than override, a call made through a DialogBalloon reference
    /// runs the base Close and skips tutorialBalloonClosed.
    /// </summary>
    public new void Close()
    {
        Events.tutorialBalloonClosed.Invoke();
        base.Close();
    }
}
