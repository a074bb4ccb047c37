// Reflection over EventHolder: every event field, and the events whose payload is of a given type.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ELRENOR
{
    public static class EventHolderHelper
    {
        private static FieldInfo[] eventInfos;

        public static IEnumerable<FieldInfo> EventInfos
        {
            get
            {
                if (eventInfos == null)
                {
                    eventInfos = typeof(EventHolder).GetFields(BindingFlags.Instance | BindingFlags.Public)
                        .Where(f => typeof(IEmitable).IsAssignableFrom(f.FieldType)).ToArray();
                }
                return eventInfos;
            }
        }

        public static IEnumerable<FieldInfo> GetEventsWithPayloadType(Type payloadType)
        {
            return EventInfos.Where(f => GetPayloadType(f.FieldType) == payloadType);
        }

        // typeof(void) for GameEvent, T for GameEvent<T> and its subclasses.
        public static Type GetPayloadType(Type eventType)
        {
            for (Type t = eventType; t != null; t = t.BaseType)
            {
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(GameEvent<>))
                {
                    return t.GetGenericArguments()[0];
                }
            }
            return typeof(void);
        }
    }
}
