/*
 * Advances the base event list when a customer finishes work on an order for the configured
 * service, filtered by station when one is set.
 */
using ELRENOR;
using Sirenix.OdinInspector;
using UnityEngine;

public class ReactOnServiceFinished : ReactOnEventBase
{
    [SerializeField]
    private Service reactOnService;
    [SuffixLabel("Optional")]
    [SerializeField]
    private Station _station;

    private void Start()
    {
        using (GameEventSystem.Context(this))
        {
            GameEventSystem.Events.customerFinishedWork.AddListener(
                CustomerFinishedWork
                );
        }
    }

    private void CustomerFinishedWork(Customer arg0)
    {
        if (arg0.currentOrder.service == reactOnService)
        {
            // A null station accepts every station.
            if(_station == null || _station == arg0.currentStation)
            {
                ExecuteNextEvent();
            }
        }
    }
}
