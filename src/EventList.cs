/*
 * Serializable holder for one list of delegates, drawn inline in inspectors.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

[Serializable]
public class EventList
{
    [InlineProperty]
    public List<UIEventDelegate.EventDelegate> EventsToExecute;
}
