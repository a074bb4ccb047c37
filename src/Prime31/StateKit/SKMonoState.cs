// Stand-in for Prime31 StateKit's state class, in the game's variant: a state of an SKStateMachine<T> whose
// context is a MonoBehaviour. It is handed the parameter object it was entered with (baseParam), can refuse to be
// interrupted, gates its update with ShouldUpdate, can register under another state's type (GetStateType), and
// runs coroutines on its context that stop when the machine leaves the state.
using System;
using System.Collections;
using System.Collections.Generic;
using ELRENOR.Core;
using UnityEngine;

namespace Prime31.StateKit
{
    public abstract class SKMonoState<T> where T : MonoBehaviour
    {
        protected SKStateMachine<T> _machine;
        protected T _context;
        readonly List<Coroutine> _coroutines = new List<Coroutine>();

        // The parameter the state was entered with (set by SKStateMachine.changeState(param) before begin).
        public BaseParam baseParam { get; set; }

        internal void setMachineAndContext(SKStateMachine<T> machine, T context)
        {
            _machine = machine;
            _context = context;
        }

        public virtual void begin()
        {
        }

        public virtual void update(float deltaTime)
        {
        }

        public virtual void end()
        {
        }

        // Whether the owner may replace this state by the next queued one before it finishes.
        public virtual bool IsInteruptible()
        {
            return false;
        }

        protected virtual bool ShouldUpdate()
        {
            return _context != null && _context.isActiveAndEnabled;
        }

        // The type the machine files this state under, and that a parameter's stateType selects.
        public virtual Type GetStateType()
        {
            return GetType();
        }

        protected Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = _context.StartCoroutine(routine);
            if (c != null) _coroutines.Add(c);
            return c;
        }

        internal void tick(float deltaTime)
        {
            if (ShouldUpdate()) update(deltaTime);
        }

        internal void stopCoroutines()
        {
            if (_context != null)
            {
                foreach (Coroutine c in _coroutines) _context.StopCoroutine(c);
            }
            _coroutines.Clear();
        }
    }
}
