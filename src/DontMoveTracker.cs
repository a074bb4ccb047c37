/*
 * Tracker that times how long the hero stays still. A timer restarts whenever the hero stops and
 * is stopped whenever the hero starts moving. When it runs out uninterrupted, the objective ends
 * with success or failure as atTimeOut says. The timer runs as a coroutine on the owning
 * objective, since a ScriptableObject cannot start one itself.
 */
using System.Collections;
using ELRENOR;
using UnityEngine;
using UnityEngine.Events;

public class DontMoveTracker : DataObjectiveTracker
{
    public enum AtTimeOut
    {
        Success, Failure
    }

    [SerializeField] private AtTimeOut atTimeOut;

    [SerializeField] private int timeOut = 5000;
    
    private Coroutine idlingCoroutine;

    protected override void InitInternal()
    {
        var ev = GameEventSystem.Events;
        using (GameEventSystem.Context(this))
        {
            ev.heroStartsMoving.AddListener(OnStartMoving);
            ev.heroStoppedMoving.AddListener(OnStopMoving);
        }

        StartIdling();
    }

    private void StartIdling()
    {
        StopIdling();
        // Stopping first ensures a previous timer is ended before a new one starts.
        idlingCoroutine = owner.StartCoroutine(Idling());
    }

    private void StopIdling()
    {
        if (idlingCoroutine == null)
            return;

        owner.StopCoroutine(idlingCoroutine);
    }

    private IEnumerator Idling()
    {
        // timeOut is in milliseconds, e.g. 5000 gives 5 seconds.
        float fTimeOut = timeOut / 1000f;
        for (float time = 0; time < fTimeOut; time += LevelScheduler.floatLevelDeltaTime)
        {
            // In Failure mode the gauge drains from 1 toward 0, and in Success mode it fills from
            // 0 toward 1; time advances by the level delta time once per fixed update.
            owner.SetProgress(atTimeOut == AtTimeOut.Failure ? 1f - (time / fTimeOut) : time / fTimeOut);
            
            yield return new WaitForFixedUpdate();
        }

        End(atTimeOut == AtTimeOut.Success);
    }

    private void OnStopMoving(ICharacterDestination destination)
    {
        StartIdling();
    }

    private void OnStartMoving(ICharacterDestination destination)
    {
        StopIdling();
    }

    public override void ShutDown()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
        if (idlingCoroutine != null)
            owner.StopCoroutine(idlingCoroutine);
    }

}
