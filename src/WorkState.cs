/*
 * Hero work states for a game button. In begin, WorkState checks whether the hero can work on the
 * button. If not, it either waits for a customer, stops the hero's state or reports a mistake.
 * Work fires workStarting, runs WaitForEndOfWork and then fires workFinished. WorkOnObjectiveState
 * replaces that wait with the button's own work plus an optional simple game.
 */
using ELRENOR;
using System.Collections;
using UnityEngine;

public class WorkOnObjectiveState : WorkState<BaseObjective>
{
    ResultGame _simpleGameRunning;
    bool _waitingForSimpleGame;

    protected override IEnumerator WaitForEndOfWork()
    {
        var character = _context.Character;

        // StartPlayOn is not yielded, so the animation runs alongside the work and is stopped
        // after it.
        myParam.timedAnimation.StartPlayOn(character);

        var requestAttention = myParam.button as RequestAttentionObjective;

        // The game runs before the work unless startSimpleGameAfterWork is set. A request with no
        // game or no prefab skips it.
        if (requestAttention != null && requestAttention.SimpleGame != null && requestAttention.SimpleGame.gamePrefab != null && !requestAttention.startSimpleGameAfterWork)
        {
            yield return StartWaitForSimplegame(requestAttention);
        }

        yield return myParam.button.Work(_context);

        yield return myParam.timedAnimation.Stop(character);

        if (requestAttention != null && requestAttention.SimpleGame != null && requestAttention.SimpleGame.gamePrefab != null && requestAttention.startSimpleGameAfterWork)
        {
            yield return StartWaitForSimplegame(requestAttention);
        }
    }

    IEnumerator StartWaitForSimplegame(RequestAttentionObjective requestAttention)
    {
        _simpleGameRunning = requestAttention.SimpleGame.gamePrefab;

        _waitingForSimpleGame = true;

        // Only the listener that matches the game's kind is added, under this state's context so
        // that one call removes it.
        if (_simpleGameRunning is MiniGame)
        {
            GameEventSystem.Events.miniGameFinished.AddListener(OnMinigameFinished, this);
        }
        if (_simpleGameRunning is SimpleGame)
        {
            GameEventSystem.Events.simpleGameFinished.AddListener(OnSimpleGameFinished, this);
        }

        new StartGameWithButton(){ button = requestAttention, gameToStart = requestAttention.SimpleGame }.Execute();

        // Checked each frame; the matching finish handler clears it.
        while (_waitingForSimpleGame)
        {
            yield return null;
        }
    }

    private void OnMinigameFinished(MiniGame arg0)
    {
        // Finish events for other games are ignored; the match is against the running prefab
        // instance.
        if (arg0 == _simpleGameRunning)
        {
            GameEventSystem.UnregisterFromAllEvents(this);
            _waitingForSimpleGame = false;
        }
    }

    private void OnSimpleGameFinished(SimpleGame arg0)
    {
        if (arg0 == _simpleGameRunning)
        {
            GameEventSystem.UnregisterFromAllEvents(this);
            _waitingForSimpleGame = false;
        }
    }
}

public class WorkState<T> : CharacterState where T : GameButton
{
    protected WorkStateParam<T> myParam;
    protected Hero _hero;

    /// <summary>
    /// Set when work is postponed until a customer occupies workStation; update polls it.
    /// </summary>
    protected bool waitForCustomer;

    protected Station workStation;

    protected virtual IEnumerator WaitForEndOfWork()
    {
        GameEventSystem.Events.heroNeedsWorkClock.Invoke(myParam.timedAnimation);
        yield return myParam.timedAnimation.PlayOn(_context.Character);
    }

    public override void begin()
    {
        base.begin();
        myParam = baseParam as WorkStateParam<T>;
        _hero = _context as Hero;

        waitForCustomer = false;
        workStation = null;

        if (IsAbleToWorkOnButton(myParam.button))
        {
            StartCoroutine(DoTheWork());
        }
    }

    public override void OnDeselected()
    {
    }

    public override void OnSelected()
    {
    }

    public override void update(float deltaTime)
    {
        if (!waitForCustomer) return;

        // Once the station is occupied the whole check runs again, which can still postpone or
        // refuse the work.
        if (workStation.IsOccupied())
        {
            waitForCustomer = false;
            if (IsAbleToWorkOnButton(myParam.button))
            {
                StartCoroutine(DoTheWork());
            }
        }
    }

    protected bool IsAbleToWorkOnButton(GameButton button)
    {
        var able = button.CanHeroWorkOnButton(_hero);
        // workStation is reset on every check and is null for buttons that are not stations.
        workStation = myParam.button as Station;
        var checkout = myParam.button as CheckoutStation;

        if (!able)
        {
            // Refusals are sorted by kind. A checkout with a customer waiting to pay waits, and so
            // does a reserved station. A checkout with no one waiting stops the state. Any button
            // outside the restock and cooking list counts as a hero mistake.
            if (checkout && checkout.ACustomerIsWaitingToCheckout())
            {
                waitForCustomer = true;
            }
            else if (checkout)
            {
                _hero.StopCurrentState();
            }
            else if (workStation && workStation.IsReserved())
            {
                waitForCustomer = true;
            }
            //if restock or cook stop what we are doing
            else if ( myParam.button is RestockButton || myParam.button is CookerButton || myParam.button is SelfCookingItemButton || myParam.button is IngredientButton)
            {
                _hero.StopCurrentState();
            }
            else
            {
                ELRENOR.GameEventSystem.Events.heroMistake.Invoke(button);
            }
        }

        // Even when work is allowed, a station that is reserved but still empty gives false and
        // starts waiting for the customer.
        if (able && workStation != null && workStation.IsReserved() && !workStation.IsOccupied())
        {
            able = false;
            waitForCustomer = true;
        }

        return able;
    }

    private IEnumerator DoTheWork()
    {
        GameEventSystem.Events.workStarting.Invoke(myParam.button);

        yield return WaitForEndOfWork();

        FinishedWorking();
    }

    void FinishedWorking()
    {
        GameEventSystem.Events.workFinished.Invoke(myParam.button);
        if (_hero.GetCurrentStateType() != typeof(MistakeState))
        {
            StopWorking();
        }
    }

    private void StopWorking()
    {
        _context.OnActionFinished();
    }
}
