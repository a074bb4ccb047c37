// Serialized link from a named EventHolder event to a UnityEvent response (used by EventReceiver):
// Register adds a listener that invokes the response, Unregister removes it.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;

namespace ELRENOR
{
    [Serializable]
    public class EventTarget
    {
        [EventReference] public string eventName;
        public UnityEvent response = new UnityEvent();

        private object registeredEvent;
        private Delegate registeredAction;

        public void Register()
        {
            // Calling Register twice never leaves two listeners, because the previous one is
            // removed first.
            Unregister();
            // GetField sees only public fields of EventHolder. An empty or unknown name logs a
            // warning and leaves nothing registered.
            FieldInfo field = string.IsNullOrEmpty(eventName) ? null : typeof(EventHolder).GetField(eventName);
            if (field == null)
            {
                Debug.LogWarning("EventTarget: no event named '" + eventName + "' in EventHolder");
                return;
            }
            object gameEvent = field.GetValue(GameEventSystem.Events);
            if (gameEvent is GameEvent simpleEvent)
            {
                UnityAction action = OnEvent;
                simpleEvent.AddListener(action);
                // The exact delegate is kept so that Unregister removes this instance and no
                // other.
                registeredAction = action;
            }
            else
            {
                Type payload = EventHolderHelper.GetPayloadType(field.FieldType);
                // Events with a payload are GameEvent<T>. The helper is closed over the payload
                // type at runtime to build a matching UnityAction<T>.
                MethodInfo add = typeof(EventTarget).GetMethod(nameof(AddPayloadListener), BindingFlags.Instance | BindingFlags.NonPublic).MakeGenericMethod(payload);
                registeredAction = (Delegate)add.Invoke(this, new[] { gameEvent });
            }
            registeredEvent = gameEvent;
        }

        public void Unregister()
        {
            if (registeredEvent == null)
            {
                return;
            }
            if (registeredEvent is GameEvent simpleEvent)
            {
                simpleEvent.RemoveListener((UnityAction)registeredAction);
            }
            else
            {
                // The payload type is read back from the stored UnityAction<T>, so it always
                // matches the event it was registered with.
                Type payload = registeredAction.GetType().GetGenericArguments()[0];
                MethodInfo remove = typeof(EventTarget).GetMethod(nameof(RemovePayloadListener), BindingFlags.Static | BindingFlags.NonPublic).MakeGenericMethod(payload);
                remove.Invoke(null, new[] { registeredEvent, registeredAction });
            }
            registeredEvent = null;
            registeredAction = null;
        }

        private void OnEvent()
        {
            response.Invoke();
        }

        private UnityAction<T> AddPayloadListener<T>(GameEvent<T> gameEvent)
        {
            // The payload is dropped because the response takes no arguments.
            UnityAction<T> action = payload => OnEvent();
            gameEvent.AddListener(action);
            return action;
        }

        private static void RemovePayloadListener<T>(GameEvent<T> gameEvent, UnityAction<T> action)
        {
            gameEvent.RemoveListener(action);
        }
    }
}
