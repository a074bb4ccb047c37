// Owner of the game's one EventHolder (Events) and registry of who listens to what: a listener added
// inside "using (Context(owner))" belongs to owner, and UnregisterFromAllEvents(owner) removes them all.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace ELRENOR
{
    public class GameEventSystem
    {
        public class RegisteringContext : IDisposable
        {
            internal readonly object owner;

            internal RegisteringContext(object owner)
            {
                this.owner = owner;
                // Contexts nest. Record gives each new listener to the most recently opened
                // context that is still open.
                openContexts.Add(this);
            }

            public EventHolder ToEventHolder()
            {
                return Events;
            }

            public static implicit operator EventHolder(RegisteringContext context)
            {
                return Events;
            }

            public void Dispose()
            {
                // Removes this context wherever it sits, so contexts disposed out of order do not
                // stay open.
                openContexts.Remove(this);
            }
        }

        private struct Registration
        {
            public object gameEvent;
            public Delegate action;
            public Action remove;
        }

        private static readonly GameEventSystem instance = new GameEventSystem();
        private static readonly EventHolder events = new EventHolder();
        private static readonly List<RegisteringContext> openContexts = new List<RegisteringContext>();
        /// <summary>
        /// Owners are compared by reference, so an owner that overrides Equals still gets its own
        /// list.
        /// </summary>
        private readonly Dictionary<object, List<Registration>> registrations = new Dictionary<object, List<Registration>>(ReferenceEqualityComparer.Instance);

        private GameEventSystem()
        {
        }

        public static GameEventSystem Instance
        {
            get { return instance; }
        }

        public static EventHolder Events
        {
            get { return events; }
        }

        public static RegisteringContext Context(object owner)
        {
            return new RegisteringContext(owner);
        }

        public static void UnregisterFromAllEvents(object owner)
        {
            // A null or unknown owner is ignored, so a second call for the same owner does
            // nothing.
            if (owner == null || !instance.registrations.TryGetValue(owner, out List<Registration> list))
            {
                return;
            }
            // The list is taken out of the registry before its listeners are removed.
            instance.registrations.Remove(owner);
            foreach (Registration registration in list)
            {
                registration.remove();
            }
        }

#pragma warning disable 618
        public void Register(GameEvent gameEvent, UnityAction action)
        {
            gameEvent.DirectAddListener(action);
            // The removal closure captures the event and the delegate, so UnregisterFromAllEvents
            // needs no payload type.
            Record(gameEvent, action, () => gameEvent.DirectRemoveListener(action));
        }

        public void RegisterPayload<T>(GameEvent<T> gameEvent, UnityAction<T> action)
        {
            gameEvent.DirectAddListener(action);
            Record(gameEvent, action, () => gameEvent.DirectRemoveListener(action));
        }

        public void Unregister(GameEvent gameEvent, UnityAction action)
        {
            gameEvent.DirectRemoveListener(action);
            Forget(gameEvent, action);
        }

        public void Unregister<T>(GameEvent<T> gameEvent, UnityAction<T> action)
        {
            gameEvent.DirectRemoveListener(action);
            Forget(gameEvent, action);
        }
#pragma warning restore 618

        // Listeners added outside any context are not owned by anyone and stay until removed one by one.
        private void Record(object gameEvent, Delegate action, Action remove)
        {
            if (openContexts.Count == 0)
            {
                return;
            }
            object owner = openContexts[openContexts.Count - 1].owner;
            // A context opened with a null owner records nothing.
            if (owner == null)
            {
                return;
            }
            if (!registrations.TryGetValue(owner, out List<Registration> list))
            {
                list = new List<Registration>();
                registrations[owner] = list;
            }
            list.Add(new Registration { gameEvent = gameEvent, action = action, remove = remove });
        }

        private void Forget(object gameEvent, Delegate action)
        {
            foreach (List<Registration> list in registrations.Values)
            {
                // Drops only the first matching record across all owners. Delegates are compared
                // with Equals, so an equal delegate built again still matches.
                int index = list.FindIndex(r => ReferenceEquals(r.gameEvent, gameEvent) && Equals(r.action, action));
                if (index >= 0)
                {
                    list.RemoveAt(index);
                    return;
                }
            }
        }
    }
}
