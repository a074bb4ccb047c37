/*
 * Runs a simple gesture minigame a set number of times during a shift. The appearances schedule
 * raises show, which pauses the schedule and opens a balloon; clicking the balloon raises
 * objectiveClicked, and CreateStateParams closes it and sends a worker. Work plays the game and
 * waits for OnEndGame, then adds one to the count and ends with success once the count reaches
 * MaxCount. While a game runs, gesture progress drives a hero animation.
 */
using System.Collections;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;

public class SimpleGameObjective : BaseObjective, ISimpleGameDataProvider
{
    [NotNull("Missing object reference for property.")]
    [SerializeField]
    private SimpleGame simpleGame;

    [SerializeField]
    private GesturePrefab[] prefabsForGestureTypes;
	
    [AnchorRef(iconName = "simpleGame")]
    [SerializeField]
    public AnchorReference simpleGamePosition;

    [AnchorRef(iconName = "balloon")]
    [SerializeField]
    public AnchorReference balloonPoint;

    [Header("Appearances", order = 1000)]
    [SerializeField]
    public MultipleAppearanceParameters appearances;

    private ObjectiveBallon balloon;

    public override int MaxCount => appearances.Count;

    private int count;

    private bool gameFinished;

    private TimedAnimation? gestureAnimation;

    protected override void OnEnable()
    {
        using (GameEventSystem.Context(this))
        {
            GameEventSystem.Events.startOfShift.AddListener(StartOfShift);
        }

        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        GameEventSystem.UnregisterFromAllEvents(this);
    }

    private void StartOfShift(LevelComposition levelCompo)
    {
        if (appearances != null)
        {
            // Removing before adding keeps Show registered once even when several shifts start.
            appearances.show -= Show;
            appearances.show += Show;
            StartCoroutine(appearances.Tick(levelCompo.balancing.serviceDuration));
        }
		
        count = 0;
        Initialize();
    }

    private void Show()
    {
        appearances.SetPause(true);
        balloon = Singleton<BalloonManager>.Instance.CreateObjectiveBalloon(balloonPoint.WorldPosition, this);
    }

    public void Clicked()
    {
        // Clicks with no open balloon are ignored.
        if (!balloon)
        {
            return;
        }

        GameEventSystem.Events.objectiveClicked.Invoke(this);
    }

    public override IEnumerator Work(CharacterBehaviour worker)
    {
        gameFinished = false;
        simpleGame.Play(this);

        // Checked once per frame until OnEndGame sets the flag.
        while (!gameFinished)
        {
            yield return null;
        }

        count++;
        // With MaxCount 3, the second finished game gives 0.667 and the third calls End(true).
        SetProgress((float) count / MaxCount);

        if (count == MaxCount)
        {
            End(true);
        }
    }

    public override BaseParam[] CreateStateParams()
    {
        if (balloon)
        {
            balloon.Close();
            balloon = null;
        }

        return new BaseParam[]
        {
            new WorkOnObjectiveStateParam(this)
        };
    }

    public void OnStartGame()
    {
        // Added under this object's context; OnEndGame removes it again explicitly.
        using (GameEventSystem.Context(this))
        {
            GameEventSystem.Events.onGestureProgress.AddListener(OnGestureProgress);
        }
    }
	
    private void OnGestureProgress(BaseGesture gesture)
    {
        // Gestures without a hero clip are skipped. The first gesture with a clip starts playback,
        // and later progress only advances that stored animation.
        if (!gesture.heroAnimation.HasClip())
        {
            return;
        }
        var hero = Hero.Instance.Character;
        if (gestureAnimation == null)
        {
            gestureAnimation = gesture.heroAnimation;
            gestureAnimation.Value.StartPlayOn(hero);
        }
        else
        {
            gestureAnimation.Value.SetAdvance(hero, gesture.AnimProgess);
        }
    }

    public void OnEndGame(int quickActionDeadLine)
    {
        // Also resumes appearances paused by Show and clears the stored animation so the next game
        // starts a new one.
        gameFinished = true;
        appearances.SetPause(false);
        gestureAnimation = null;
        GameEventSystem.Events.onGestureProgress.RemoveListener(OnGestureProgress);
    }

    public void OnNewGesture(int index, BaseGesture gesture)
    {
        // The anchor chosen for the gesture index is projected to screen space through the main
        // camera.
        gesture.transform.position =
            RectTransformUtility.WorldToScreenPoint(Camera.main, simpleGamePosition.Modulo(index).WorldPosition);
    }

    public BaseGesture GetPrefab(GestureType paramGestureType)
    {
        // The first matching entry in this objective's list wins; otherwise the shared
        // GameParameters prefab is used.
        foreach (var pair in prefabsForGestureTypes)
        {
            if (pair.type == paramGestureType)
            {
                return pair.prefabForType;
            }
        }
		
        return ScriptableObjectSingleton<GameParameters>.Instance.GetPrefabForGesture(paramGestureType);
    }
}
