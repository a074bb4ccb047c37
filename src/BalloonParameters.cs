using UnityEngine;

/// <summary>
/// The balloon prefabs BalloonManager instantiates, and the side a dialog balloon's pointer is
/// drawn on.
/// </summary>
[CreateAssetMenu(menuName = "Parameters/BalloonParameters")]
public class BalloonParameters : ScriptableObject
{
    public enum BalloonPointer
    {
        Left = 0,
        Center = 1,
        Right = 2,
        None = 3
    }

    public StationBalloon stationBalloonPrefab;
    public ServiceBalloon serviceBalloonPrefab;
    public ServiceBalloon artifactBalloonPrefab;
    public ServiceBalloon optionalBalloonPrefab;
    public ObjectiveBallon objectiveBalloonPrefab;
    public GeneratorBalloon generatorBalloonPrefab;

    [Tooltip("Dialog balloons, chosen by CinematicDialogClip.balloonPrefabIndex; the first one is the default.")]
    public DialogBalloon[] dialogBalloonPrefabs;
    public PhoneDialogBalloon phoneBalloonPrefab;
    public TutorialBalloon tutorialBalloonPrefab;
    public TutorialHintBalloon tutorialHintBalloonPrefab;

    public DialogBalloon GetDialogPrefab(DialogBalloon.eTypeOfDialog type, int index = 0)
    {
        // Phone, tutorial and hint balloons have a single prefab each and ignore index.
        switch (type)
        {
            case DialogBalloon.eTypeOfDialog.Phone:
                return phoneBalloonPrefab;
            case DialogBalloon.eTypeOfDialog.Tutorial:
                return tutorialBalloonPrefab;
            case DialogBalloon.eTypeOfDialog.TutorialHint:
                return tutorialHintBalloonPrefab;
        }

        if (dialogBalloonPrefabs == null || dialogBalloonPrefabs.Length == 0)
        {
            // Null when no dialog prefab is set; BalloonManager then logs an error and creates
            // nothing.
            return null;
        }
        // Out-of-range indices clamp: -1 gives the first prefab, 5 with three prefabs gives the
        // last.
        return dialogBalloonPrefabs[Mathf.Clamp(index, 0, dialogBalloonPrefabs.Length - 1)];
    }
}
