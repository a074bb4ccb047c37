// Yield instruction (WaitForEvent<T>) that waits until a payload-less GameEvent is raised. ResetEvent
// waits again, CancelWait releases the waiter at once, Dispose removes the listener.
using System;
using UnityEngine;

namespace ELRENOR
{
    public class WaitForEvent<T> : CustomYieldInstruction, IDisposable where T : GameEvent
    {
        protected T myEvent;
        protected bool triggered;

        public override bool keepWaiting
        {
            get { return !triggered; }
        }

        public WaitForEvent(T theEvent, object context)
        {
            myEvent = theEvent;
            myEvent.AddListener(OnEventTriggered, context);
            ResetEvent();
        }

        public void ResetEvent()
        {
            triggered = false;
        }

        public void CancelWait()
        {
            triggered = true;
        }

        private void OnEventTriggered()
        {
            triggered = true;
        }

        public void Dispose()
        {
            myEvent.RemoveListener(OnEventTriggered);
        }
    }
}
