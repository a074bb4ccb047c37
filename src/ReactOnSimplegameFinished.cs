/*
 * Advances the base event list whenever the configured SimpleGame finishes; other simple games are
 * ignored.
 */
using ELRENOR;
using UnityEngine;

public class ReactOnSimplegameFinished : ReactOnEventBase
{
    [SerializeField]
    private SimpleGame simplegameToReactTo;

    private void Start()
    {
        using (GameEventSystem.Context(this))
        {
            GameEventSystem.Events.simpleGameFinished.AddListener(
                SimpleGameFinished
                );
        }
    }

    private void SimpleGameFinished(SimpleGame arg0)
    {
        if (arg0 == simplegameToReactTo)
        {
            ExecuteNextEvent();
        }
    }
}
