/*
 * Advances the base event list when the configured minigame finishes, optionally only if the
 * hero's latest arrival was at the configured station.
 */
using ELRENOR;
using Sirenix.OdinInspector;
using UnityEngine;

public class ReactOnMinigameFinished : ReactOnEventBase
{
    [UnityEngine.Serialization.FormerlySerializedAs("minigameToReactTo")]
    [Required]
    [SerializeField]
    private MiniGame _minigameToReactTo;

    [SerializeField]
    private GameButton _stationthatStartedMinigame;

    private bool _atTargetStation;

    private void Start()
    {
        using (GameEventSystem.Context(this))
        {
            GameEventSystem.Events.miniGameFinished.AddListener(
                MiniGameFinished
                );

            GameEventSystem.Events.heroArrivedAtDestination.AddListener(
                HeroArrived
            );
        }
    }

    /// <summary>
    /// Tracks only the latest arrival; a destination that is not a GameButton compares as null and
    /// clears the flag.
    /// </summary>
    private void HeroArrived(ICharacterDestination arg0)
    {
        if(_stationthatStartedMinigame != null)
        {
            _atTargetStation = arg0 as GameButton == _stationthatStartedMinigame;
        }
    }

    private void MiniGameFinished(MiniGame arg0)
    {
        if (arg0 == _minigameToReactTo)
        {
            // With no station assigned, every finish of the minigame counts.
            if(_stationthatStartedMinigame == null
                || _atTargetStation)
            {
                ExecuteNextEvent();
            }
        }
    }
}
