// Stand-in for Prime31 StateKit's state machine, in the game's variant: states are filed by their
// GetStateType(); changeState<R>() or changeState(param) (the state named by the parameter's stateType, given
// the parameter as baseParam) ends the current state, stops its coroutines and begins the next one; update ticks
// the current state.
using System;
using System.Collections.Generic;
using ELRENOR.Core;
using UnityEngine;

namespace Prime31.StateKit
{
    public class SKStateMachine<T> where T : MonoBehaviour
    {
        readonly T _context;
        readonly Dictionary<Type, SKMonoState<T>> _states = new Dictionary<Type, SKMonoState<T>>();
        SKMonoState<T> _currentState;

        public SKMonoState<T> currentState => _currentState;

        public SKStateMachine(T context)
        {
            _context = context;
        }

        public SKStateMachine(T context, SKMonoState<T> initialState) : this(context)
        {
            addState(initialState);
            _currentState = initialState;
            initialState.begin();
        }

        // A state filed under the same type as an earlier one replaces it.
        public void addState(SKMonoState<T> state)
        {
            state.setMachineAndContext(this, _context);
            _states[state.GetStateType()] = state;
        }

        public bool HasState<R>() where R : SKMonoState<T>
        {
            return Find(typeof(R)) != null;
        }

        public void update(float deltaTime)
        {
            _currentState?.tick(deltaTime);
        }

        public R changeState<R>() where R : SKMonoState<T>
        {
            SKMonoState<T> next = Find(typeof(R));
            if (next == null)
            {
                Debug.LogError(GetType().Name + ": state " + typeof(R).Name + " was not added to the machine");
                return null;
            }
            SwitchTo(next, null, false);
            return next as R;
        }

        public void changeState(BaseParam param)
        {
            Type type = param.stateType;
            SKMonoState<T> next = type != null ? Find(type) : null;
            if (next == null)
            {
                Debug.LogError(GetType().Name + ": no state " + (type != null ? type.Name : "null") + " for " + param);
                return;
            }
            SwitchTo(next, param, true);
        }

        SKMonoState<T> Find(Type type)
        {
            if (_states.TryGetValue(type, out SKMonoState<T> state)) return state;
            foreach (SKMonoState<T> s in _states.Values)
            {
                if (type.IsInstanceOfType(s)) return s;
            }
            return null;
        }

        void SwitchTo(SKMonoState<T> next, BaseParam param, bool setParam)
        {
            if (_currentState != null)
            {
                _currentState.end();
                _currentState.stopCoroutines();
            }
            if (setParam) next.baseParam = param;
            _currentState = next;
            next.begin();
        }
    }
}
