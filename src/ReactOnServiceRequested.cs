/*
 * Advances the base event list when the configured service is asked for, at any station or only at
 * the optional one assigned.
 */
using ELRENOR;
using Sirenix.OdinInspector;
using UnityEngine;

public class ReactOnServiceRequested : ReactOnEventBase
{
    [SerializeField]
    private Service reactOnService;

    [SuffixLabel("Optional")]
    [SerializeField]
    private Station _onStation;

    private void Start()
    {
        using (GameEventSystem.Context(this))
        {
            GameEventSystem.Events.serviceAsked.AddListener(
                ServiceRequested
                );
        }
    }

    private void ServiceRequested(StationServiceData stationServiceData)
    {
        if (stationServiceData.Service == reactOnService)
        {
            // With no station assigned, a request at any station counts.
            if(_onStation == null || _onStation == stationServiceData.Station)
            {
                ExecuteNextEvent();
            }
        }
    }
}
