/*
 * Breaks stations again and again during a challenge level. After a randomized wait, every station
 * is marked out of order for the listed services, current and newly created service balloons show
 * the replacement sprite, the alarm turns on and an objective balloon appears; then the coroutine
 * waits for stationFixed. A worker sent through CreateStateParams runs Work, which reports
 * progress over the work animation's duration and then calls FixStation; FixStation reverts all of
 * this and fires stationFixed, which releases the wait. The nested Disposable holds the listeners
 * and waits for one Play run, and level end cancels both waits so the loop can exit and send the
 * finished event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
///     A challenge that break a <see cref="Station"/> for a random amount of time.
///     Clicking it serve to fix the station.
/// </summary>
public class ChallengeBrokenStation : ChallengeBase
{
    /// <summary>
    /// Base wait before each break, in level time, with a random extra of up to breakRandomDelay
    /// added on top.
    /// </summary>
    public int breakPeriodicity = 10000;
    public int breakRandomDelay = 5000;
    public bool returnToPreviousPosition = true;

    [Header("Break station challenge")]
    [Space(5)]
    [SerializeField] protected Animator alarmAnimator;
    static readonly int alarmID = Animator.StringToHash("alarm");
    public Sprite replacementSprite;
    public List<Service> unavailableServices;

    [AnchorRef(iconName = "balloon", hideForward = true)]
    [SerializeField]
    private AnchorReference balloonPoint;

    [AnchorRef("ReturnToGivenPoint", iconName = "Target", maxCount = 1)]
    [SerializeField]
    private AnchorReference returnPosition;

    bool isBroken;
    ObjectiveBallon balloon;
    bool levelFinished;

    /// <summary>
    /// The AnchorRef on returnPosition names this method, tying that anchor to
    /// returnToPreviousPosition being off.
    /// </summary>
    [UsedImplicitly]
    public bool ReturnToGivenPoint() => !returnToPreviousPosition;

    protected override IEnumerator Play(LevelComposition level)
    {
        //We use the context to release all listeners when break has finished
        levelFinished = false;
        // The Disposable subscribes the balloon and level-end handlers with this as context and
        // unregisters all of them when the using block exits.
        using (disposable = new Disposable(this, OnServiceBalloonCreated, OnLevelFinished))
        {
            while (levelFinished == false)
            {
                // With the defaults this gives 10000 + Random.Range(0, 5000), a value from 10000
                // to 14999.
                int delayBeforeBroken =
                    breakPeriodicity
                    + UnityEngine.Random.Range(0, breakRandomDelay); //Randomize the moment when station broke
                disposable.waitDuration.Set(delayBeforeBroken);
                yield return disposable.waitDuration;
                // The wait may have ended because OnLevelFinished cancelled it; breaking a station
                // at that point would leave it broken after the level.
                if (levelFinished) break;
                yield return BreakStation();
            }
        }

        SendFinishedEvent();
    }

    /// <summary>
    /// Cancelling both waits frees whichever yield Play is blocked on, so the loop sees
    /// levelFinished and ends.
    /// </summary>
    void OnLevelFinished()
    {
        levelFinished = true;
        disposable.waitRepair.CancelWait();
        disposable.waitDuration.CancelWait();
    }

    /// <summary>
    /// Only balloons created while a station is broken get the fake service here; balloons that
    /// already exist are handled by SetBalloonSprites.
    /// </summary>
    void OnServiceBalloonCreated(GameObject go)
    {
        // Overrides the icon of a created balloon while a station is broken 
        if (isBroken == false) return;

        var balloon = go.GetComponentInChildren<ServiceBalloon>();
        if (!balloon) return;
        balloon.ReplaceWithFakeService(replacementSprite, unavailableServices);
    }

    private void SetServicesState()
    {
        ForEach<Station>.Do(s => s.SetIsOutOfOrder(isBroken, unavailableServices));
    }

    private void SetBalloonSprites()
    {
        var balloons = BalloonManager.Instance.transform.GetComponentsInChildren<ServiceBalloon>();
        // When the station is fixed, null is passed in place of the replacement sprite.
        Sprite sprite = isBroken ? replacementSprite : null;
        for (int i = 0; i < balloons.Length; i++)
        {
            balloons[i].ReplaceWithFakeService(sprite, unavailableServices);
        }
    }

    IEnumerator BreakStation()
    {
        if (levelFinished) yield break;

        isBroken = true;
        SetServicesState();
        SetBalloonSprites();

        SwitchAlarm(true);

        GameEventSystem.Events.stationBreak.Invoke();

        // Clicking this balloon leads to Clicked, which raises objectiveClicked.
        balloon = BalloonManager.Instance.CreateObjectiveBalloon(balloonPoint.WorldPosition, this);

        // The event is reset before each wait so that the wait ends only on the repair of this
        // break.
        disposable.waitRepair.ResetEvent();
        yield return disposable.waitRepair;
    }

    void FixStation()
    {
        isBroken = false;
        SetServicesState();
        SetBalloonSprites();
        SwitchAlarm(false);
        GameEventSystem.Events.stationFixed.Invoke();
    }

    /// <summary>
    /// objectiveClicked is raised only while the objective balloon exists. CreateStateParams clears
    /// the balloon, so later clicks during the same repair do nothing.
    /// </summary>
    public void Clicked()
    {
        if (balloon)
#pragma warning disable XC0022 // " Check if 'balloon' is null" fails here whereas we KNOW it's not null
            GameEventSystem.Events.objectiveClicked.Invoke(this);
#pragma warning restore
    }

    void SwitchAlarm(bool on)
    {
        if (alarmAnimator)
            alarmAnimator.SetBool(alarmID, on);
    }

    public override BaseParam[] CreateStateParams()
    {
        Vector3 position;
        Hero hero;
        // When returnToPreviousPosition is on and a Hero exists, the hero's position is taken
        // before the work starts so the worker can walk back to it. Otherwise the returnPosition
        // anchor is used.
        if (returnToPreviousPosition && (hero = FindObjectOfType<Hero>()))
        {
            position = hero.transform.position;
        }
        else
        {
            position = returnPosition.WorldPosition;
        }

        // Quit balloon
        if (balloon)
        {
            balloon.Close();
            balloon = null;
        }

        var destination = new NavmeshPoint(position, NavmeshPoint.SpaceParam.ScreenSpace);
        // The work-on-objective step is listed first, followed by the move to the chosen
        // destination.
        return new BaseParam[]
        {
            new WorkOnObjectiveStateParam(this)
            {
                timedAnimation = workAnimation
            },
            new MoveToParam(destination)
        };
    }

    public override IEnumerator Work(CharacterBehaviour worker)
    {
        // Progress is elapsed level time divided by the animation duration. With a duration of
        // 2000 and 500 elapsed, progress is 0.25.
        int currentTime = LevelScheduler.levelTime;
        int startWorkTime = currentTime;
        int endWorkTime = startWorkTime + workAnimation.duration;

        while (currentTime < endWorkTime)
        {
            currentTime = LevelScheduler.levelTime;
            SetProgress((currentTime - startWorkTime) / (float)workAnimation.duration);
            yield return null;
        }

        FixStation();
    }

    #region Utilities

    /// <summary>
    /// Groups the event subscriptions and waits for one Play run, so a single using block releases
    /// all of them.
    /// </summary>
    class Disposable : IDisposable
    {
        # region Constructor

        public Disposable(object context, UnityAction<GameObject> balloonAction, UnityAction levelFinishAction)
        {
            this.context = context;
            var e = GameEventSystem.Events;
            e.onServiceBalloonCreated.AddListener(balloonAction, context);
            e.levelFinished.AddListener(levelFinishAction, context);
            waitRepair = new WaitForEvent<GameEvent>(e.stationFixed, context);
            // Starts at zero; Play sets the real duration before each wait.
            waitDuration = new WaitForDurationInLevel(0);
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            GameEventSystem.UnregisterFromAllEvents(context);
        }

        #endregion

        readonly object context;
        public readonly WaitForEvent<GameEvent> waitRepair;
        public readonly WaitForDurationInLevel waitDuration;
    }

    Disposable disposable;

    #endregion
}
