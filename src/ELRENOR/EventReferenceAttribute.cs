/*
 * Attribute that supplies event fields sorted by name, optionally limited to given payload types,
 * built on the first read of EventNames and then cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace ELRENOR
{
    public class EventReferenceAttribute : ConditionalHideFunctionAttribute
    {
        private readonly Type[] availableTypes = null;

        public List<FieldInfo> EventNames
        {
            get
            {
                // Built once, so later reads return the same list. With no payload types, params
                // yields an empty array and every EventHolderHelper.EventInfos entry is used.
                if (eventNames == null)
                {
                    eventNames = new List<FieldInfo>();
                    if (availableTypes is {Length: > 0})
                        foreach (Type pt in availableTypes)
                            eventNames.AddRange(EventHolderHelper.GetEventsWithPayloadType(pt));
                    else
                        eventNames = EventHolderHelper.EventInfos.ToList();
                    // Ordinal order puts uppercase first: "OnAdSkipped" ('O' is 79) precedes
                    // "achievementBookPageChange" ('a' is 97).
                    eventNames.Sort((e1, e2) => string.CompareOrdinal(e1.Name,e2.Name));
                }
                return eventNames;
            }
        }
        
        private List<FieldInfo> eventNames = null;

        public EventReferenceAttribute(params Type[] payloadTypes) : this("", payloadTypes)
        {
            availableTypes = payloadTypes;
        }

        public EventReferenceAttribute(string method, params Type[] payloadTypes) : base(method, true)
        {
            availableTypes = payloadTypes;
        }
    }
}
