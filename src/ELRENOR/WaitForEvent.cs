/*
 * Coroutine yield that waits until a GameEvent<U> fires and keeps its argument for GetParam. The
 * constructor subscribes with a context object and Dispose removes the listener. ResetEvent lets
 * the same instance wait for the next firing.
 */
namespace ELRENOR {
    using UnityEngine;
    using UnityEngine.Events;

    public class WaitForEvent<T, U> : CustomYieldInstruction, System.IDisposable where T : GameEvent<U> {
        protected T myEvent;
        protected U param;
        protected bool triggered = false;
        public override bool keepWaiting => !triggered;

        public WaitForEvent(T theEvent, object context) {
            this.myEvent = theEvent;
            myEvent.AddListener(OnEventTriggered, context);

            ResetEvent();
        }

        public void ResetEvent() {
            triggered = false;
        }

        public U GetParam() {
            return param;
        }

        private void OnEventTriggered(U param) {
            this.param = param;
            triggered = true;
        }

        public void Dispose() {
            this.myEvent.RemoveListener(OnEventTriggered);
        }
    }
}
