/*
 * Generic state machine over an enum-like T1. Awake sets InitialState, and Start calls
 * OnStateChange with equal old and new states so the first state's entry actions run. Each Update
 * asks GetNextState and calls OnStateChange only when CompareTo reports a different state.
 */
using System;
using Sirenix.OdinInspector;

public abstract class MinigameWinBehaviourStateMashine<T0, T1> : MinigameWinBehaviour<T0>, IMinigameWinBehaviour
    where T0 : ITHMinigame where T1 : IComparable, IConvertible
{
    [ShowInInspector] [ReadOnly] [FoldoutGroup("Debug")]
    private T1 _state;

    public T1 State => _state;

    protected abstract T1 InitialState { get; }

    [RequireBaseCall]
    protected override void Awake()
    {
        base.Awake();
        _state = InitialState;
    }

    [RequireBaseCall]
    protected virtual void Start()
    {
        // OnStateChange must therefore handle oldState equal to newState.
        OnStateChange(State, State);
    }

    [RequireBaseCall]
    protected virtual void Update()
    {
        ReevaluateState();
    }

    protected void ReevaluateState()
    {
        T1 next = GetNextState();
        int cmp = _state.CompareTo(next);

        if(cmp != 0)
        {
            T1 old = _state;
            _state = next;
            OnStateChange(old, next);
        }
    }

    protected abstract T1 GetNextState();

    protected abstract void OnStateChange(T1 oldState, T1 newState);
}
