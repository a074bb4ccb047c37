/*
 * Advances the base event list when a finished compound step's button is the configured ingredient
 * button; steps on other buttons are ignored.
 */
using ELRENOR;
using UnityEngine;

public class ReactOnCompoundStepFinished : ReactOnEventBase
{
    [SerializeField]
    private IngredientButton compoundStepIngredientButton;


    private void Start()
    {
        using (GameEventSystem.Context(this))
        {
            GameEventSystem.Events.compoundStepFinished.AddListener(
                CompoundStepFinished
                );
        }
    }

    private void CompoundStepFinished(CompoundRecipe.Step arg0)
    {
        if (arg0.button == compoundStepIngredientButton)
        {
            ExecuteNextEvent();
        }
    }
}
