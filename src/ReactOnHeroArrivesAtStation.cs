/*
 * Advances the base event list when the hero arrives at the configured button; arrivals at any
 * other destination are ignored.
 */
using ELRENOR;
using UnityEngine;

public class ReactOnHeroArrivesAtStation : ReactOnEventBase
{
    [SerializeField]
    private GameButton _station;

    private void Start()
    {
        using (GameEventSystem.Context(this))
        {
            GameEventSystem.Events.heroArrivedAtDestination.AddListener(
                OnHeroArrived
                );
        }
    }

    private void OnHeroArrived(ICharacterDestination arg0)
    {
        if (arg0 == _station)
        {
            ExecuteNextEvent();
        }
    }
}
