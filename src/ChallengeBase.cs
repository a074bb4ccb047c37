/*
 * Base for challenge objectives. At the start of a shift it checks that the level composition is
 * flagged as a challenge, calls Initialize, optionally plays a 3-2-1 countdown, sets isRunning and
 * hands off to the overridable Play coroutine. The level-finished event clears isRunning. Both
 * listeners are added with this object as context in OnEnable and are all dropped together in
 * OnDisable. Subclasses report completion through SendFinishedEvent.
 */
using System.Collections;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;

public abstract class ChallengeBase : BaseObjective
{
    protected override void OnEnable()
    {
        base.OnEnable();
        GameEventSystem.Events.startOfShift.AddListener(OnStart, this);
        GameEventSystem.Events.levelFinished.AddListener(OnEnd, this);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Removes every listener registered with this object as context, including both added in
        // OnEnable.
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    protected void SendFinishedEvent()
    {
        GameEventSystem.Events.challengeFinished.Invoke();
    }

    public override int MaxCount => 0;

    private void OnEnd()
    {
        isRunning = false;
    }

    private void OnStart(LevelComposition levelCompo)
    {
        // A composition not marked as a challenge only gets an error dialog, so Initialize never
        // runs and isRunning stays false.
        if (levelCompo.challengeLevel == false)
        {
            var dialog = PopupManager.PopWindow<TMPPopupDialog>(PopupManager.popupList.dialogPopup);
            dialog.Init((int i) => { dialog.Close(); }, "Error".InColor(Color.red),
                "LevelComposition " + levelCompo.Name + " is not set as challenge", new string[] { "Ok" });
            return;
        }

        Initialize();
        StartCoroutine(CountDown(levelCompo));
    }

    IEnumerator CountDown(LevelComposition composition)
    {
        yield return PlayCountDown();
        // isRunning turns true only after the countdown, so a Play loop that tests it starts
        // running only once the numbers have been shown.
        isRunning = true;
        yield return Play(composition);
    }

    IEnumerator PlayCountDown()
    {
        if (playCountDown == false)
            yield break;

        // A single WaitForSeconds instance is reused for the opening pause and for each tick, so
        // the countdown takes about four seconds in total.
        var waitFor1Second = new WaitForSeconds(1f);
        yield return waitFor1Second; // Delay before starting countdown

        var events = GameEventSystem.Events;
        for (int i = 3; i > 0; --i)
        {
            // Shows 3, then 2, then 1, with one second between messages.
            events.showFeedbackMessage.Invoke(new FeedbackSimpleText()
            {
                text = i.ToString(),
                delayBeforeDisappear = 900,
            });
            yield return waitFor1Second;
        }
    }

    /// <summary>
    /// The default Play finishes at once. Overrides run the challenge loop and call
    /// SendFinishedEvent themselves.
    /// </summary>
    protected virtual IEnumerator Play(LevelComposition level)
    {
        SendFinishedEvent();
        yield break;
    }

    protected bool isRunning;
    public bool playCountDown = true;
}
