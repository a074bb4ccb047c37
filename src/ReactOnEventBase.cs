/*
 * Base for components that run one entry of their event list per activation, optionally after a
 * delay. Subclasses register listeners in Start within a GameEventSystem context for themselves
 * and call ExecuteNextEvent on a match; OnDestroy unregisters them.
 */
using ELRENOR;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using MiveRix;
using UnityEngine;

public class ReactOnEventBase : MonoBehaviour
{
    [InfoBox("The List of 'Events to Execute' will be executed one element per activation, so first time element 0 will execute, second time 1, etc.", InfoMessageType = InfoMessageType.Info)]
    [ListDrawerSettings(ShowIndexLabels = true)]
    [SerializeField]
    protected List<EventList> events;

    [SerializeField]
    private int _delay;

    protected int _currentIndex = 0;

    [SerializeField]
    private bool _loopEvents;

    /// <summary>
    /// Past the last entry, calls do nothing unless looping resets the index to 0. The index is
    /// copied for the delayed call because it is incremented at once; _delay is in milliseconds, so
    /// 1500 waits 1.5 seconds.
    /// </summary>
    protected void ExecuteNextEvent()
    {
        if (_currentIndex == events.Count && _loopEvents)
        {
            _currentIndex = 0;
        }
        if (_currentIndex < events.Count)
        {
            int index = _currentIndex;
            if (_delay > 0)
            {
                this.DelayExec(_delay / 1000f, () =>
                {
                    events[index].EventsToExecute.Invoke();
                });
            }
            else
            {
                events[_currentIndex].EventsToExecute.Invoke();
            }

            _currentIndex++;
        }
    }

    private void OnDestroy()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }
}
