/*
 * Advances the base event list when work finishes at the configured button while the hero's
 * current station is that same button.
 */
using ELRENOR;
using UnityEngine;

public class ReactOnHeroFinishesWork : ReactOnEventBase
{
    [SerializeField]
    private GameButton _station;

    private void Start()
    {
        using (GameEventSystem.Context(this))
        {
            GameEventSystem.Events.workFinished.AddListener(
                OnWorkFinished
                );
        }
    }

    private void OnWorkFinished(GameButton arg0)
    {
        if (arg0 == _station && Hero.Instance.currentStation == arg0)
        {
            ExecuteNextEvent();
        }
    }
}
