/*
 * Advances the base event list when the hero starts moving after having arrived at the configured
 * button.
 */
using ELRENOR;
using UnityEngine;

public class ReactOnHeroLeavesStation : ReactOnEventBase
{
    [SerializeField]
    private GameButton _station;

    private bool _atStation;

    private void Start()
    {
        using (GameEventSystem.Context(this))
        {
            GameEventSystem.Events.heroArrivedAtDestination.AddListener(
                OnHeroArrived
            );

            GameEventSystem.Events.heroStartsMoving.AddListener(
                OnHeroStartsMoving
            );
        }
    }

    /// <summary>
    /// The flag is cleared on every movement start, so only the first departure after each arrival
    /// fires.
    /// </summary>
    private void OnHeroStartsMoving(ICharacterDestination arg0)
    {
        if (_atStation)
        {
            ExecuteNextEvent();
        }

        _atStation = false;
    }

    private void OnHeroArrived(ICharacterDestination arg0)
    {
        if(arg0 == _station)
        {
            _atStation = true;
        }
    }
}
