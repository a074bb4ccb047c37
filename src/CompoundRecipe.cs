/*
 * A serializable recipe made of an ordered array of steps, each naming the IngredientButton
 * expected at that point. AddIngredient compares the given ingredient with steps[currentStep] and
 * moves the shared currentStep cursor forward on a match. On the final step it executes the result
 * that resultType selects. The cursor goes back to 0 on completion and on any error. The query
 * methods read the same steps array and cursor without changing them, so callers can look ahead
 * before feeding an ingredient.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;
using static ELRENOR.GameEventSystem;

[Serializable]
public class CompoundRecipe
{
    public string name;
    public Step[] steps;
    public eCompoundResult resultType;
    public LootObject lootResult;
    public CookingItem cookResult;

    /// <summary>
    /// Cursor into steps. AddIngredient moves it forward one step at a time and Reset puts it back
    /// to 0.
    /// </summary>
    [HideInInspector]
    public int currentStep;

    public LootObject GetResult()
    {
        // The cook value picks cookResult. Loot, and any other value, falls through to lootResult.
        switch (resultType)
        {
            case eCompoundResult.cook:
                return cookResult;
            default:
                return lootResult;
        }
    }

    public AddResult AddIngredient(IngredientButton ingredient)
    {
        Debug.Log(name + " received " + ingredient + " currentStep = " + steps[currentStep]);
        if (ingredient == steps[currentStep].button)
        {
            if (IsOnLastStep())
            {
                LootObject result = GetResult();
                // The completion event reads steps[currentStep] before Reset runs, so listeners
                // receive the last step rather than step 0.
                if (result.CanExecute())
                {
                    result.origin = LootObject.eLootOrigin.compound;
                    result.parentButton = ingredient;
                    result.Execute();
                    Events.compoundStepFinished.Invoke(steps[currentStep]);
                    Reset();
                    return AddResult.Completed;
                }

                // A final ingredient whose result can't execute counts as a hero mistake. The
                // mistake event gets the expected button, and the recipe restarts.
                Events.heroMistake.Invoke(steps[currentStep].button);
                Reset();
                return AddResult.Error;
            }

            currentStep++; //go to next step
            return AddResult.NextStep;
        }

        // A wrong ingredient at any step restarts the recipe, with no event raised.
        Reset();
        return AddResult.Error;
    }

    public bool ExpectingIngredient(IngredientButton ingredient)
    {
        return ExpectingIngredient(ingredient, currentStep);
    }

    public bool ExpectingIngredient(IngredientButton ingredient, int step)
    {
        return GetStep(step).button == ingredient;
    }

    public bool NextStepExpectingIngredient(IngredientButton ingredient, Step step)
    {
        // The loop stops one short of the end, so a step that is last, or not in this recipe,
        // gives false.
        for (int i = 0; i < steps.Length - 1; i++)
        {
            if (steps[i] == step)
                return steps[i + 1].button == ingredient;
        }

        return false;
    }

    public bool OwnStep(Step step)
    {
        for (int i = steps.Length; --i >= 0;)
            if (steps[i] == step) return true;

        return false;
    }

    public Step GetNextStep(Step step)
    {
        for (int i = 0; i < steps.Length - 1; i++)
        {
            if (steps[i] == step)
                return steps[i + 1];
        }

        return null;
    }

    public IngredientButton GetNextIngredient()
    {
        return GetStep(currentStep).button;
    }

    public bool IsOnLastStep()
    {
        return currentStep == steps.Length - 1;
    }

    public bool IsLastStep(int index)
    {
        return index == steps.Length - 1;
    }

    public void Reset()
    {
        currentStep = 0;
    }

    public Step GetStep(int index)
    {
        // Out-of-range indexes are clamped: with 3 steps, -1 reads steps[0] and 5 reads steps[2].
        if (index < 0)
            index = 0;
        else if (index >= steps.Length)
            index = steps.Length - 1;

        return steps[index];
    }

    public Step GetLastStep()
    {
        return steps[steps.Length - 1];
    }

    [Serializable]
    public class Step
    {
        public IngredientButton button;
        public Sprite balloonSprite;
    }

    public enum AddResult
    {
        NextStep,
        Error,
        Completed
    }

    public enum eCompoundResult
    {
        loot,
        cook
    }

}
