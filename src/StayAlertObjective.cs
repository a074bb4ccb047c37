/*
 * Drives a character that waits, runs along a chain of anchor targets and can be stopped by
 * clicking it, after which it waits for the hero to work on it, talks, and walks back to its
 * start. A state machine built at each start of shift holds one state per phase. Each state's
 * finish or arrival callback calls an owner method that sets the shared move parameter and
 * switches state. Each completed talk raises the count and progress, and reaching the maximum ends
 * the objective as a success and sends the character to rest. Reaching the last target without a
 * click ends it as a failure and hides the character.
 */
using ELRENOR;
using ELRENOR.Core;
using Prime31.StateKit;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class StayAlertObjective : BaseObjective
{
    [Header(nameof(StayAlertObjective))]
    [AnchorRef(iconName = "AngryArrow", mustBeOnNavmesh = true)]
    [SerializeField] AnchorReference gotoTarget;
    [SerializeField] TimedAnimation movingAnimation;
    [SerializeField] TimedAnimation waitingToRunAnimation;
    [SerializeField] TimedAnimation talkToHeroAnimation;
    [SerializeField] TimedAnimation waitForHeroAnimation;
    [SerializeField] TimedAnimation idleAnimation;
    [NotNull("Missing object reference for property.")]
    [SerializeField] CinematicCharacter character;
    [SerializeField] float characterSpeed = 3f;
    [SerializeField] float heroOffsetToTalk = -0.75f;
    [SerializeField] int maxCount;
    public override int MaxCount => maxCount;

    SKStateMachine<CharacterBehaviour> machine;
    MoveToParam moveToParam;
    AnchorPoint heroPoint;
    bool heroIsWorking;
    Vector3 originalPosition;

    private class NoopState : CharacterState
    {
        public override void OnSelected()
        {
        }

        public override void OnDeselected()
        {
        }
    }

    /// <summary>
    /// Base for states that play one timed animation: begin turns the character to the camera and
    /// runs Play, which starts the animation, awaits Wait, stops the animation and then calls
    /// Finish to move the owner's flow on.
    /// </summary>
    abstract class AnimatedState : CharacterState
    {
        protected TimedAnimation animation;

        protected readonly StayAlertObjective owner;

        protected override bool updateInStory => false;

        protected AnimatedState(TimedAnimation playThis, StayAlertObjective owner)
        {
            animation = playThis;
            this.owner = owner;
        }

        /// <summary>
        /// The default wait lasts the animation's duration in level time; subclasses replace it to
        /// wait on a condition instead.
        /// </summary>
        protected virtual IEnumerator Wait()
        {
            yield return new WaitForDurationInLevel(animation.duration);
        }

        private IEnumerator Play()
        {
            animation.StartPlayOn(_context.Character);
            yield return Wait();
            // The stop is awaited before Finish, so the animation has fully stopped before Finish
            // triggers the next state change.
            yield return animation.Stop(_context.Character);
            Finish();
        }

        public override void begin()
        {
            base.begin();
            _context.SetLookAtCamera();
            StartCoroutine(Play());
        }

        protected abstract void Finish();

        public override void OnSelected()
        {
        }

        public override void OnDeselected()
        {
        }
    }

    /// <summary>
    /// Plays the waiting animation until the hero starts working on this objective, then hands over
    /// to the talk.
    /// </summary>
    class WaitForHeroState : AnimatedState
    {
        CustomYieldInstruction wait;

        public WaitForHeroState(TimedAnimation playThis, StayAlertObjective owner) : base(playThis, owner)
        {
        }

        protected override void Finish()
        {
            owner.TalkToHero();
        }

        protected override IEnumerator Wait()
        {
            // heroIsWorking is set to true only by Work, so this loop holds until the hero's work
            // has begun.
            while (!owner.heroIsWorking)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Plays the talk animation for its duration, then sends the character back towards its start.
    /// </summary>
    class TalkToHeroState : AnimatedState
    {
        public TalkToHeroState(TimedAnimation playThis, StayAlertObjective owner) : base(playThis, owner)
        {
        }

        protected override void Finish()
        {
            owner.GoBackToStartPosition();
        }
    }

    /// <summary>
    /// Starting state: plays the waiting-to-run animation for its duration, then starts the run and
    /// raises the run-away event.
    /// </summary>
    class WaitToRunState : AnimatedState
    {
        public WaitToRunState(TimedAnimation animation, StayAlertObjective owner) : base(animation, owner)
        {
        }

        protected override void Finish()
        {
            owner.RunAway();
            GameEventSystem.Events.stayAlertRunAway.Invoke();
        }
    }

    /// <summary>
    /// Final resting state, entered after the maximum count is reached.
    /// </summary>
    class RestState : AnimatedState
    {
        public RestState(TimedAnimation playThis, StayAlertObjective owner) : base(playThis, owner)
        {
        }

        /// <summary>
        /// Never completes, so the idle animation keeps playing and Finish is never reached.
        /// </summary>
        protected override IEnumerator Wait()
        {
            while (true)
            {
                yield return null;
            }
        }

        protected override void Finish()
        {
        }
    }

    /// <summary>
    /// Base for movement states. The owner must set moveToParam before switching to one, because
    /// begin copies it into baseParam before the base movement starts. Arrival stops the moving
    /// animation first and only then calls the onArrived callback given at construction.
    /// </summary>
    abstract class GotoState : MoveToState
    {
        protected StayAlertObjective owner;
        protected Action onArrived;

        protected GotoState(Action onArrived, StayAlertObjective owner) : base()
        {
            this.owner = owner;
            this.onArrived = onArrived;
        }

        protected override void OnStartMoving()
        {
            owner.movingAnimation.StartPlayOn(_context.Character);
        }

        protected override void Arrived()
        {
            StartCoroutine(Stop(onArrived));
        }

        protected IEnumerator Stop(Action onStopped)
        {
            yield return owner.movingAnimation.Stop(_context.Character);
            onStopped();
        }

        public override void begin()
        {
            baseParam = owner.moveToParam;
            base.begin();
        }
    }

    /// <summary>
    /// Moves through every gotoTarget in order while the character is clickable; the first target
    /// comes from RunAway and each arrival routes to the next one.
    /// </summary>
    class RunAwayState : GotoState
    {
        int currentIndex;

        public RunAwayState(Action onArrived, StayAlertObjective owner) : base(onArrived, owner)
        {
        }

        protected override void Arrived()
        {
            // Example with three targets: arrivals at targets 0 and 1 move on to 1 and 2. The
            // arrival at 2 makes the index 3, which is not below the count, so the base arrival
            // runs and RanAway fails the objective.
            currentIndex++;
            if (currentIndex >= owner.gotoTarget.Count)
            {
                base.Arrived();
                return;
            }
            myParam = new MoveToParam(owner.gotoTarget[currentIndex]);
            InitPath();
        }

        public override void begin()
        {
            // The index resets on every entry because the same state instance is reused each
            // cycle.
            currentIndex = 0;
            base.begin();
            // The character is clickable only during the run: this enables the pointer and opens
            // the balloon, and end reverses both.
            owner.SetInteractible(true);
            using (var context = GameEventSystem.Context(this))
            {
                ((EventHolder)context).objectiveClicked.AddListener(ObjectiveClicked);
            }
        }

        public override void end()
        {
            base.end();
            owner.SetInteractible(false);
        }

        /// <summary>
        /// Every objective click is broadcast; only a click on this owner stops the movement and
        /// moves on to waiting for the hero.
        /// </summary>
        void ObjectiveClicked(BaseObjective objective)
        {
            if (objective == owner)
            {
                StartCoroutine(Stop(owner.WaitForHero));
            }
        }
    }

    class GoBackState : GotoState
    {
        public GoBackState(Action onArrived, StayAlertObjective owner) : base(onArrived, owner)
        {
        }
    }

    class GoToRestState : GotoState
    {
        public GoToRestState(Action onArrived, StayAlertObjective owner) : base(onArrived, owner)
        {
        }
    }


    /// <summary>
    /// Initialize resets this field directly, bypassing the setter, so no progress or end is
    /// reported for the reset.
    /// </summary>
    int _count;
    private int Count
    {
        get => _count;
        set
        {
            // Clamped to 0..maxCount, and an unchanged value returns early so progress and End are
            // not reported twice. Example with maxCount 4: the third talk gives 3 and progress
            // 0.75; the fourth gives 4, progress 1 and End(true).
            value = Mathf.Clamp(value, 0, maxCount);
            if (_count == value)
            {
                return;
            }
            _count = value;
            SetProgress(_count / (float)maxCount);
            if (_count == maxCount)
            {
                End(true);
            }
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Each start of shift rebuilds the whole encounter through Initialize.
        GameEventSystem.Events.startOfShift.AddListener(OnStartOfShift, this);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    private void OnStartOfShift(LevelComposition levelCompo)
    {
        Initialize();
    }

    /// <summary>
    /// Resets all per-shift state. The character is reactivated because a lost run hides it, and
    /// the state machine is recreated so it starts again in the waiting-to-run state.
    /// </summary>
    protected override void Initialize()
    {
        base.Initialize();
        heroIsWorking = false;
        _count = 0;
        previousProgress = 1f;
        character.Speed = characterSpeed;
        character.gameObject.SetActive(true);
        // The talk point sits heroOffsetToTalk along the screen x axis from the character and is
        // re-anchored in GetNearestCharacterPoint.
        heroPoint = new AnchorPoint() { ScreenOffset = new Vector2(heroOffsetToTalk, 0f) };
        InitStateMachine();
        InitPosition();
        InitPointable();
    }

    private void InitPosition()
    {
        // The transform position goes through the plane projection's ScreenToWorld and is written
        // back, so the stored start and the character's position match; every return trip targets
        // this point.
        originalPosition = Singleton<PlaneProj>.Instance.ScreenToWorld(character.transform.position);
        character.transform.position = originalPosition;
    }

    private void InitPointable()
    {
        // Each handler is removed before being added so repeated shifts do not stack duplicate
        // listeners; the pointer stays disabled until the run begins.
        pointable = character.GetComponentInChildren<DynamicPointable>(true);
        pointable.OnPointerClicked.RemoveListener(OnClicked);
        pointable.OnPointerClicked.AddListener(OnClicked);
        pointable.OnPointerEnter.RemoveListener(OnPointerEnter);
        pointable.OnPointerEnter.AddListener(OnPointerEnter);
        pointable.OnPointerExit.RemoveListener(OnPointerExit);
        pointable.OnPointerExit.AddListener(OnPointerExit);
        pointable.OnPointerPressed.RemoveListener(OnPointerPressed);
        pointable.OnPointerPressed.AddListener(OnPointerPressed);
        pointable.OnPointerReleased.RemoveListener(OnPointerReleased);
        pointable.OnPointerReleased.AddListener(OnPointerReleased);
        pointable.enabled = false;
    }

    private void InitStateMachine()
    {
        // The state passed to the constructor is the starting state; the others are reached only
        // through ChangeState.
        machine = new SKStateMachine<CharacterBehaviour>(character, new WaitToRunState(waitingToRunAnimation, this));
        machine.addState(new RunAwayState(RanAway, this));
        machine.addState(new GoBackState(ArrivedBackToPosition, this));
        machine.addState(new GoToRestState(Idle, this));
        machine.addState(new WaitForHeroState(waitForHeroAnimation, this));
        machine.addState(new TalkToHeroState(talkToHeroAnimation, this));
        machine.addState(new RestState(idleAnimation, this));
        machine.addState(new NoopState());
    }

    /// <summary>
    /// True only while the machine is updating, which lets ChangeState flag transitions made from
    /// inside an update.
    /// </summary>
    bool inupdate;

    private void Update()
    {
        // RanAway clears machine, which stops all updates after a lost run until the next shift
        // rebuilds it.
        if (machine != null)
        {
            inupdate = true;
            machine.update(LevelScheduler.floatLevelDeltaTime);
            inupdate = false;
        }
    }

    /// <summary>
    /// Logs an error when called during the machine's update but still performs the change.
    /// </summary>
    void ChangeState<T>() where T : CharacterState
    {
        if (inupdate)
        {
            Debug.LogError("Changeing state " + typeof(T).Name + " while in update");
        }
        machine.changeState<T>();
    }

    void GoToRest()
    {
        moveToParam = new MoveToParam(originalPosition, NavmeshPoint.SpaceParam.WorldSpace);
        ChangeState<GoToRestState>();
    }

    void Idle()
    {
        ChangeState<RestState>();
    }

    /// <summary>
    /// Runs after each talk. Count++ goes through the setter, so the last talk can end the
    /// objective here before the rest state is chosen; otherwise the character walks back and, on
    /// arrival, starts another waiting-to-run cycle.
    /// </summary>
    void GoBackToStartPosition()
    {
        moveToParam = new MoveToParam(originalPosition, NavmeshPoint.SpaceParam.WorldSpace);
        Count++;
        if (Count >= maxCount)
        {
            ChangeState<GoToRestState>();
            return;
        }
        ChangeState<GoBackState>();
    }

    void ArrivedBackToPosition()
    {
        ChangeState<WaitToRunState>();
    }

    void RunAway()
    {
        // The run starts toward the first target, and RunAwayState handles the rest of the chain.
        moveToParam = new MoveToParam(gotoTarget[0]);
        ChangeState<RunAwayState>();
    }

    /// <summary>
    /// Reached when the last target is reached without a click: fails the objective, closes the
    /// balloon, drops the machine and hides the character.
    /// </summary>
    void RanAway()
    {
        End(false);
        character.Character.CloseBalloon();
        machine = null;
        character.gameObject.SetActive(false);
    }

    void WaitForHero()
    {
        ChangeState<WaitForHeroState>();
    }

    void TalkToHero()
    {
        ChangeState<TalkToHeroState>();
    }

    /// <summary>
    /// Pointer reactions are ignored once the objective has finished.
    /// </summary>
    public override void OnPointerEnter()
    {
        if (IsFinished)
        {
            return;
        }
        character.OnPointerEnter();
    }

    public override void OnPointerExit()
    {
        if (IsFinished)
        {
            return;
        }
        character.OnPointerExit();
    }

    public override void OnClicked()
    {
        if (IsFinished)
        {
            return;
        }
        // RunAwayState listens for this broadcast to halt the run.
        GameEventSystem.Events.objectiveClicked.Invoke(this);
        character.HighlightBlink();
    }

    public override BaseParam[] CreateStateParams()
    {
        return new BaseParam[] { new WorkOnObjectiveStateParam(this) };
    }

    /// <summary>
    /// Marks the hero as working for the work animation's duration, which releases
    /// WaitForHeroState's wait. The worker's work flag is cleared whether or not the objective had
    /// already finished.
    /// </summary>
    public override IEnumerator Work(CharacterBehaviour worker)
    {
        if (!IsFinished)
        {
            heroIsWorking = true;
            worker.Character.work = true;
            yield return new WaitForDurationInLevel(workAnimation.duration);
            heroIsWorking = false;
        }
        worker.Character.work = false;
    }

    public override AnchorPoint GetNearestCharacterPoint(CharacterBehaviour hero)
    {
        PlaneProj plane = Singleton<PlaneProj>.Instance;
        // The shared heroPoint is re-anchored at the character's current screen position on each
        // call, so the returned point follows the character with the talk offset applied.
        heroPoint.Initialize(plane.WorldToScreen(character.transform.position), plane);
        return heroPoint;
    }

    void SetInteractible(bool value)
    {
        pointable.enabled = value;
        if (value)
        {
            // The balloon is created at the character's balloon anchor and attached to the
            // character; disabling closes it.
            Balloon balloon = Singleton<BalloonManager>.Instance.CreateObjectiveBalloon(character.Character.GetBalloonAnchorPosition(), this);
            character.Character.Balloon = balloon;
        }
        else
        {
            character.Character.CloseBalloon();
        }
    }

    public override Vector3 MessagePosition => character.Character.GetBalloonAnchorPosition();
}
