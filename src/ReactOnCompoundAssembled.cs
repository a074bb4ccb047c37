/*
 * Advances the base event list each time the configured CompoundAssembler raises
 * compoundAssembled; other assemblers are ignored.
 */
using ELRENOR;
using UnityEngine;

public class ReactOnCompoundAssembled : ReactOnEventBase
{
    [SerializeField]
    private CompoundAssembler compoundAssemblerToReactTo;

    private void Start()
    {
        using (GameEventSystem.Context(this))
        {
            GameEventSystem.Events.compoundAssembled.AddListener(
                CompoundAssembled
                );
        }
    }

    private void CompoundAssembled(CompoundAssembler arg0)
    {
        if (arg0 == compoundAssemblerToReactTo)
        {
            ExecuteNextEvent();
        }
    }
}
