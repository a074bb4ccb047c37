/*
 * Offers a series of stories during a shift. An appearance schedule ticks over the shift duration,
 * and on each show it pauses while a balloon invites the player to click. Clicking broadcasts the
 * objective click, which withdraws the request, and when the hero works on the objective the
 * current cinematic plays on the director. After each story the progress advances and the schedule
 * resumes, until the number of stories told reaches the number of appearances and the objective
 * ends as a success.
 */
using ELRENOR;
using ELRENOR.Core;
using ELRENOR.Cinematics;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Playables;
using static ELRENOR.Core.CollectionsExtensions;

[RequireComponent(typeof(TellStoryDirectorController))]
[RequireComponent(typeof(PlayableDirector))]
public class TellStoryObjective : BaseObjective
{
    [AnchorRef(iconName = "balloon")]
    [SerializeField] public AnchorReference balloonPoint;
    [SerializeField] PlayableDirector director;
    [SerializeField, HideInInspector] PlayableAsset[] cinematics;
    [SerializeField] Character storyTeller;

    public MultipleAppearanceParameters appearances;
    [SerializeField] bool noPointerReaction = false;

    private int shiftDuration;
    bool isAskingToTell;
    ObjectiveBallon objectiveBalloon;
    int progressCount;
    int storyIndex;

    /// <summary>
    /// Setting the current value does nothing. True raises the story-asked event, opens a balloon
    /// at the balloon point picked with Modulo(storyIndex) and enables the pointer; false closes
    /// that balloon and disables the pointer.
    /// </summary>
    private bool IsAskingToTellStory
    {
        get => isAskingToTell;
        set
        {
            if (isAskingToTell == value)
            {
                return;
            }
            if (value)
            {
                GameEventSystem.Events.tellStoryAsked.Invoke();
                objectiveBalloon = Singleton<BalloonManager>.Instance.CreateObjectiveBalloon(balloonPoint.Modulo(storyIndex).WorldPosition, this);
            }
            else
            {
                if (objectiveBalloon)
                {
                    objectiveBalloon.Close();
                }
                objectiveBalloon = null;
            }
            pointable.enabled = value;
            isAskingToTell = value;
        }
    }

    public override int MaxCount => appearances.Count;

    protected override void OnEnable()
    {
        base.OnEnable();
        using (var context = GameEventSystem.Context(this))
        {
            EventHolder events = GameEventSystem.Events;
            events.startOfShift.AddListener(OnStartOfShift);
            events.levelLoaded.AddListener(OnLevelLoaded);
            events.objectiveClicked.AddListener(OnObjectiveClicked);
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    /// <summary>
    /// Any objective click clears the pressed scale; only a click on this one withdraws the request.
    /// </summary>
    void OnObjectiveClicked(BaseObjective arg0)
    {
        SetPointerReaction(0f);
        if (arg0 == this)
        {
            IsAskingToTellStory = false;
        }
    }

    public override void OnClicked()
    {
        if (IsAskingToTellStory)
        {
            GameEventSystem.Events.objectiveClicked.Invoke(this);
            OnClickedSFX();
        }
    }

    protected void OnStartOfShift(LevelComposition levelCompo)
    {
        Initialize();
    }

    protected override void Initialize()
    {
        base.Initialize();
        pointable.enabled = false;
        IsAskingToTellStory = false;
        progressCount = 0;
        storyIndex = 0;
        // Removing before adding keeps the show handler from stacking over repeated shifts;
        // shiftDuration is the value stored by the last OnLevelLoaded call.
        appearances.show -= AskToTellStory;
        appearances.show += AskToTellStory;
        StartCoroutine(appearances.Tick(shiftDuration));
    }

    /// <summary>
    /// Pauses the schedule so no further appearance fires until Work resumes it.
    /// </summary>
    void AskToTellStory()
    {
        appearances.SetPause(true);
        IsAskingToTellStory = true;
    }

    private void OnLevelLoaded(LevelComposition level)
    {
        shiftDuration = level.balancing.serviceDuration;
    }

    public override IEnumerator Work(CharacterBehaviour worker)
    {
        progressCount++;
        GameEventSystem.Events.tellStoryStarted.Invoke();
        var currentStory = cinematics.Modulo(storyIndex);
        // A cinematic with zero duration is skipped and counts as told at once.
        if (currentStory.duration > 0)
        {
            var wait = new WaitForPlayableEnd(director, currentStory);
            // WaitForPlayableEnd keeps waiting only while the director's time is above zero, so
            // this loop holds until playback has actually advanced; otherwise the wait could end
            // at once.
            while (director.time == 0)
            {
                yield return null;
            }
            yield return wait;
        }
        GameEventSystem.Events.tellStoryFinished.Invoke();
        Hero.Instance.Character.SimpleAnimationDirty = true;
        // Example with three appearances: the first story gives progress 1/3 and storyIndex 1, and
        // the schedule resumes; the third gives progress 1 and storyIndex 3, which ends the
        // objective.
        SetProgress(progressCount / (float)appearances.Count);
        storyIndex++;
        if (storyIndex >= appearances.Count)
        {
            End(true);
        }
        else
        {
            appearances.SetPause(false);
        }
    }

    public override BaseParam[] CreateStateParams()
    {
        return new BaseParam[] { new WorkOnObjectiveStateParam(this) };
    }

    /// <summary>
    /// The hero goes to the hero point selected with Modulo(storyIndex), so the point changes with
    /// each story.
    /// </summary>
    public override AnchorPoint GetNearestCharacterPoint(CharacterBehaviour character)
    {
        return heroPoints.Modulo(storyIndex);
    }

    /// <summary>
    /// True only when the array exists and at least one entry is a live asset.
    /// </summary>
    public bool HasCinematics()
    {
        return cinematics != null && cinematics.Any(asset => asset);
    }

    public PlayableAsset[] GetCinematics()
    {
        return cinematics;
    }

    /// <summary>
    /// Cheat that makes the first instance found ask for a story right away.
    /// </summary>
    [CheatFunction(CheatCategory.InGame, true)]
    static void TellNextStory()
    {
        var storyObjective = FindObjectOfType<TellStoryObjective>();
        if (!storyObjective)
        {
            return;
        }

        storyObjective.AskToTellStory();
    }

    public override void OnPointerEnter()
    {
        base.OnPointerEnter();
        // Re-entering while still pressed restores the pressed scale.
        if (pointable.isPressed)
        {
            SetPointerReaction(1f);
        }
    }

    /// <summary>
    /// Interpolates the local scale from 1 to the pressed scale in GameParameters: f of 0 restores
    /// normal size and 1 applies the full pressed size. Nothing happens when noPointerReaction is
    /// set.
    /// </summary>
    void SetPointerReaction(float f)
    {
        if (noPointerReaction)
        {
            return;
        }
        pointable.transformCached.localScale = Vector3.Lerp(new Vector3(1f, 1f, 1f), ScriptableObjectSingleton<GameParameters>.Instance.itemButtonScaleOnPressed, f);
    }

    public override void OnPointerExit()
    {
        base.OnPointerExit();
        SetPointerReaction(0f);
    }

    public override void OnPointerPressed()
    {
        base.OnPointerPressed();
        SetPointerReaction(1f);
    }

    public override void OnPointerReleased()
    {
        base.OnPointerReleased();
        SetPointerReaction(0f);
    }
}
