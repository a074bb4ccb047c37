using System;
using ELRENOR;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

/// <summary>
/// A dialog line on a timeline: when its clip starts it opens a dialog balloon on the bound
/// character (or the subtitle when there is none) and, unless doesntPause, pauses the director
/// until the player skips the dialog.
/// </summary>
[Serializable]
public class CinematicDialogBehaviour : CharacterPlayableBehaviour
{
    public string textToDisplay;
    public string localizationID;
    public int pointerIndex;
    public float anchorOffset;
    public string overrideAnchor;
    public bool overrideBalloonType;
    public DialogBalloon balloonPrefab;
    public int balloonPrefabIndex;
    public DialogBalloon.eTypeOfDialog TypeOfDialog;
    public string characterName;
    public Sprite characterSprite;
    public string phoneTimeText;
    public TimelineAsset TimelineAsset;
    public string hintButtonName;
    public bool doesntPause;
    public bool upsideDown;
    public PlayableDirector director;
    public bool overrideMouthMovementOfCharacter;
    public int moveMouthDuration = 1000;

    private bool pendingShow;
    private bool waitingForSkip;
    private bool shown;

    public DialogBalloon Balloon { get; private set; }

    /// <summary>
    /// An empty localizationID shows textToDisplay as is; a set one goes through the localization
    /// table.
    /// </summary>
    public string Text => string.IsNullOrEmpty(localizationID) ? textToDisplay : Localization.Localize(localizationID);

    public override void OnBehaviourPlay(Playable playable, FrameData info)
    {
        // Unity calls this again when the director resumes; the line shows once per play of its clip.
        if (!Application.isPlaying || shown)
        {
            return;
        }
        // Without a bound character the line stays pending, and the next ProcessFrame shows it
        // once the base has processed the frame.
        pendingShow = true;
        if (characterBehaviour != null)
        {
            Show();
        }
    }

    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
        base.ProcessFrame(playable, info, playerData);
        if (pendingShow)
        {
            Show();
        }
    }

    public override void OnBehaviourPause(Playable playable, FrameData info)
    {
        // A pause requested by this dialog must not drop the pending show.
        if (!waitingForSkip)
        {
            pendingShow = false;
        }
        // Leaving the clip (the graph still playing) ends this play of the line.
        if (playable.GetGraph().IsPlaying())
        {
            shown = false;
        }
    }

    public override void OnPlayableDestroy(Playable playable)
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    private void Show()
    {
        // Cleared first so that a later ProcessFrame never shows the same line twice.
        pendingShow = false;
        shown = true;
        string text = Text;
        Character character = characterBehaviour != null ? characterBehaviour.Character : null;
        // Unity null test: a destroyed character counts as missing, and the line goes to the
        // subtitle instead.
        if (character)
        {
            Balloon = character.CreateDialogBalloon((BalloonParameters.BalloonPointer)pointerIndex, text, overrideAnchor, GetPrefab());
            character._balloonOrigin = this;
            if (Balloon)
            {
                SetupBalloon(Balloon);
            }
            if (overrideMouthMovementOfCharacter)
            {
                character.EnableMouthMovement(moveMouthDuration);
            }
            if (!doesntPause)
            {
                // dialogShown is raised only for lines that pause the director.
                GameEventSystem.Events.dialogShown.Invoke();
            }
        }
        else if (SubtitleManager.Instance)
        {
            SubtitleManager.Instance.OpenWithText(text, !doesntPause);
        }

        // Without a director nothing is paused and no skip listeners are added, so the line never
        // blocks the timeline.
        if (!doesntPause && director)
        {
            waitingForSkip = true;
            // Both listeners are registered with this as owner, so UnregisterFromAllEvents(this),
            // on skip or on destroy, removes them together.
            GameEventSystem.Events.dialogSkipped.AddListener(OnDialogSkipped, this);
            GameEventSystem.Events.cinematicSkipped.AddListener(OnDialogSkipped, this);
            director.Pause();
        }
    }

    private DialogBalloon GetPrefab()
    {
        if (balloonPrefab)
        {
            return balloonPrefab;
        }
        // balloonPrefab wins over everything. BalloonManager is asked only for non-Normal types or
        // when the type is overridden.
        if (!overrideBalloonType && TypeOfDialog == DialogBalloon.eTypeOfDialog.Normal)
        {
            return null;
        }
        BalloonManager manager = BalloonManager.Instance;
        return manager && manager.Parameters ? manager.Parameters.GetDialogPrefab(TypeOfDialog, balloonPrefabIndex) : null;
    }

    private void SetupBalloon(DialogBalloon balloon)
    {
        balloon.SetUpsideDown(upsideDown);
        // With a zero offset the canvas stays where it is. Otherwise the whole canvas moves along
        // world x.
        if (anchorOffset != 0f && balloon.parentCanvas)
        {
            balloon.parentCanvas.transform.position += new Vector3(anchorOffset, 0f, 0f);
        }
        if (balloon is TutorialBalloon tutorialBalloon)
        {
            tutorialBalloon.timelineAsset = TimelineAsset;
        }
        if (balloon is TutorialHintBalloon hintBalloon)
        {
            hintBalloon.hintButtonName = hintButtonName;
        }
        if (balloon is PhoneDialogBalloon phoneBalloon)
        {
            phoneBalloon.SetPhoneInfo(characterSprite, characterName, phoneTimeText);
        }
    }

    private void OnDialogSkipped()
    {
        // Dialog skip and cinematic skip can both fire, and only the first one resumes the
        // director.
        if (!waitingForSkip)
        {
            return;
        }
        waitingForSkip = false;
        GameEventSystem.UnregisterFromAllEvents(this);
        if (director)
        {
            director.Resume();
        }
    }
}
