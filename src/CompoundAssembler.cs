/*
 * Turns clicks on this assembler's own ingredient buttons into predicted compounds, and drives one
 * of them, the work compound, through its recipe as the hero finishes work on each button. A click
 * either extends the newest prediction or queues a new one built from the recipes. When no work
 * compound is set, OnWorkFinished takes the oldest prediction as the work compound. It then raises
 * assembled, mistake or cancel events from the step result. Clicks on stations, service balloons
 * or other products cancel unfinished work and predictions. Every handler shares
 * predictedCompounds and currentWorkCompound, so Init must have created the list before the first
 * event arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ELRENOR;
using ELRENOR.Core;
using ELRENOR.Attributes.THUDev.Types;
using MiveRix;
using TMPro;
using UnityEngine;

public class CompoundAssembler : ELRENORMono
{
    /// <summary>
    /// Scans every CompoundAssembler in the scene and stops at the first one holding a recipe that
    /// loots the product. It returns that recipe's step button positions, each lifted 0.3 units, in
    /// step order. If no assembler has such a recipe, it throws ArgumentOutOfRangeException.
    /// </summary>
    public static Vector3[] GetRecipeTouchPoints(Product product)
    {
        foreach (CompoundAssembler compoundAssembler in FindObjectsOfType<CompoundAssembler>())
        {
            CompoundRecipe recipe = compoundAssembler.recipes.FirstOrDefault(r => (r.lootResult != null ? r.lootResult.product : null) == product);
            if (recipe != null)
            {
                return recipe.steps.Select(step => step.button.gameObject.transform.position + Vector3.up * 0.3f).ToArray();
            }
        }

        throw new ArgumentOutOfRangeException();
    }

    [SerializeField] private CompoundRecipe[] recipes = null;

    /// <summary>
    /// Only ingredient buttons in this array are handled here (see IsForMe). Events on other
    /// buttons are ignored, or they count as leaving the recipe.
    /// </summary>
    [Space(6)] [SerializeField] private IngredientButton[] myButtons = null;
    /// <summary>
    /// Predictions queued oldest first. Clicks extend or append at the end, while finished work is
    /// applied to the head when no work compound is set.
    /// </summary>
    public List<PredictedCompound> predictedCompounds;
    /// <summary>
    /// The prediction being worked on. It also stays in predictedCompounds, and ClearWorkCompound
    /// removes it from there.
    /// </summary>
    private PredictedCompound currentWorkCompound;

    private int debugCount = 0;

    /// <summary>
    /// Handlers read the list without a null check, so this must run before any click or work
    /// event.
    /// </summary>
    public override IEnumerator Init()
    {
        predictedCompounds = new List<PredictedCompound>();
        yield break;
    }

    private void OnEnable()
    {
        // Listeners are added under this component's context, which OnDisable hands to
        // UnregisterFromAllEvents to drop them together.
        using (GameEventSystem.Context(this))
        {
            var events = GameEventSystem.Events;

            events.workFinished.AddListener(OnWorkFinished);
            events.workStarting.AddListener(OnHeroStartsWorking);

            events.heroMistake.AddListener(OnHeroMistake);

            events.stationClicked.AddListener(OnStationClicked);
            events.serviceBalloonClicked.AddListener(OnStationOrServiceBalloonClicked);
            events.ingredientClicked.AddListener(OnIngredientClicked);
            events.productClicked.AddListener(OnOtherProductButtonClicked);
        }
    }

    private void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    private void OnStationOrServiceBalloonClicked(Customer arg0)
    {
        HandleUnexpectedClicks();
    }

    /// <summary>
    /// With a full inventory and an available button, the newest prediction is cancelled whatever
    /// its step, all recipes are reset, and inventoryFull reports the product this button belongs
    /// to. Otherwise, if the button will become available, compoundMistake is raised. The work
    /// compound is then cleared as interrupted, unless the mistaken button is its current work
    /// step.
    /// </summary>
    private void OnHeroMistake(GameButton button)
    {
        IngredientButton ingredientButton = button as IngredientButton;
        if (!ingredientButton) return;
        if (!IsForMe(ingredientButton)) return;

        if (Hero.Instance.Inventory.IsFull() && ingredientButton.IsAvailable())
        {
            CheckClearPrediction(true);
            foreach (CompoundRecipe recipe in recipes)
            {
                recipe.Reset();
            }


            GameEventSystem.Events.inventoryFull.Invoke(GetLootProductOf(ingredientButton));
        }
        else if (ingredientButton.WillBeAvailable())
        {
            GameEventSystem.Events.compoundMistake.Invoke(this);
            if (currentWorkCompound != null && (currentWorkCompound.IsCurrentWorkStep(ingredientButton)))
            {
                // ignore : the recipe already is progressed because of this work step. 
            }
            else
            {
                ClearWorkCompound(PredictedCompound.predictionCompoundStepResult.interrupted);
            }
        }
    }

    private void OnHeroArrivedAtDestination(ICharacterDestination button)
    {
        IngredientButton ingredientButton = button as IngredientButton;
        if (!ingredientButton)
        {
            ClearWorkCompound(PredictedCompound.predictionCompoundStepResult.interrupted);
            return;
        }
    }

    /// <summary>
    /// Work on something other than our ingredient is let through while the work compound is still
    /// at step 0. Otherwise, a non-ingredient, an unavailable ingredient or another assembler's
    /// ingredient interrupts and clears the work compound.
    /// </summary>
    protected void OnHeroStartsWorking(GameButton button)
    {
        IngredientButton ingredientButton = button as IngredientButton;
        if (!ingredientButton || (ingredientButton && !IsForMe(ingredientButton)))
        {
            if (currentWorkCompound != null && currentWorkCompound.WorkStep() == 0)
            {
                return;
            }
        }

        if (!ingredientButton)
        {
            ClearWorkCompound(PredictedCompound.predictionCompoundStepResult.interrupted);
            return;
        }
        if (!ingredientButton.IsAvailable())
        {
            ClearWorkCompound(PredictedCompound.predictionCompoundStepResult.interrupted);
            return;
        }

        if (!IsForMe(ingredientButton))
        {
            ClearWorkCompound(PredictedCompound.predictionCompoundStepResult.interrupted);
            return;
        }
    }

    private bool IsForMe(IngredientButton button)
    {
        return myButtons.Contains(button);
    }

    /// <summary>
    /// The button must be ours, and either some recipe must start with it or a work compound must
    /// already be running. It is refused when the work compound is already on this button for both
    /// its work step and its prediction step.
    /// </summary>
    public bool HeroWantsToWorkOnIngredient(IngredientButton button)
    {
        if (!button) return false;
        if (!IsForMe(button)) return false;

        if (!recipes.Any(recipe => recipe.ExpectingIngredient(button, 0)) && currentWorkCompound == null)
        {
            return false;
        }

        if (currentWorkCompound != null && currentWorkCompound.IsCurrentWorkStep(button) && currentWorkCompound.IsCurrentPredictionStep(button))
        {
            return false;
        }


        return true;
    }

    private void OnStationClicked(Station arg0)
    {
        HandleUnexpectedClicks();
    }

    private void OnOtherProductButtonClicked(ProductButton button)
    {
        HandleUnexpectedClicks();
    }

    /// <summary>
    /// Each compound whose next step will be its last survives a click elsewhere. The work compound
    /// is tested first, then the newest prediction.
    /// </summary>
    private void HandleUnexpectedClicks()
    {
        if (currentWorkCompound != null)
        {
            CheckClearWorkCompound();
        }
        CheckClearPrediction();
    }

    private void CheckClearWorkCompound()
    {
        if (!currentWorkCompound.WillBeOnLastStep())
        {
            ClearWorkCompound(PredictedCompound.predictionCompoundStepResult.interrupted);
        }
    }

    /// <summary>
    /// forceClear cancels the newest prediction whatever its step. CancelPrediction ignores null,
    /// so an empty queue is harmless.
    /// </summary>
    private void CheckClearPrediction(bool forceClear = false)
    {
        PredictedCompound lastPredicted = GetLastPrediction();
        if (forceClear || lastPredicted != null && !lastPredicted.WillBeOnLastStep())
        {
            CancelPrediction(lastPredicted, PredictedCompound.predictionCompoundStepResult.interrupted);
        }
    }

    private PredictedCompound GetLastPrediction()
    {
        if (predictedCompounds.Count <= 0) return null;

        return predictedCompounds.Last();
    }

    /// <summary>
    /// Unless the result is completed, PredictRestockButtons runs before the reservation is
    /// released and the prediction leaves the queue.
    /// </summary>
    private void CancelPrediction(PredictedCompound predictedCompound, PredictedCompound.predictionCompoundStepResult result)
    {
        if (predictedCompound != null)
        {
            if (result != PredictedCompound.predictionCompoundStepResult.completed)
            {
                predictedCompound.PredictRestockButtons();
            }
            predictedCompound.ClearReservation();

            predictedCompounds.Remove(predictedCompound);
        }
    }

    /// <summary>
    /// nextstep and inprogress need nothing more. notExpected re-raises heroMistake, which reaches
    /// OnHeroMistake. completed raises compoundAssembled and clears without restocking. awaiting
    /// clears as interrupted only when the queue holds more than one prediction.
    /// </summary>
    private void OnWorkFinished(GameButton myButton)
    {
        IngredientButton ingredientButton = myButton as IngredientButton;
        if (!ingredientButton)
            return;
        if (!IsForMe(ingredientButton)) return;

        if (currentWorkCompound == null)
        {
            currentWorkCompound = predictedCompounds.Count > 0 ? predictedCompounds[0] : null;
        }

        if (currentWorkCompound != null)
        {
            var workResult = currentWorkCompound.WorkOnPredictedCompound(ingredientButton);
            Debug.Log("Work result = " + workResult);
            switch (workResult)
            {
                case PredictedCompound.predictionCompoundStepResult.nextstep:
                case PredictedCompound.predictionCompoundStepResult.inprogress:
                    break;
                case PredictedCompound.predictionCompoundStepResult.notExpected:
                    GameEventSystem.Events.heroMistake.Invoke(myButton);
                    break;
                case PredictedCompound.predictionCompoundStepResult.completed:

                    GameEventSystem.Events.compoundAssembled.Invoke(this);
                    ClearWorkCompound(workResult);
                    break;
                case PredictedCompound.predictionCompoundStepResult.awaiting:
                    if (predictedCompounds.Count > 1)
                    {
                        ClearWorkCompound(PredictedCompound.predictionCompoundStepResult.interrupted);
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    /// <summary>
    /// Releases the reservation, restocks unless completed, removes the prediction from the queue
    /// and resets every recipe. compoundCancelled fires for any non-completed result, even when no
    /// work compound was set.
    /// </summary>
    private void ClearWorkCompound(PredictedCompound.predictionCompoundStepResult result)
    {
        if (currentWorkCompound != null)
        {
            currentWorkCompound.ClearReservation();
            if (result != PredictedCompound.predictionCompoundStepResult.completed)
            {
                currentWorkCompound.RestockButtons();
            }

            CancelPrediction(currentWorkCompound, result);

            foreach (var recipe in recipes)
            {
                recipe.Reset();
            }
        }

        currentWorkCompound = null;

        if (result != PredictedCompound.predictionCompoundStepResult.completed)
        {
            GameEventSystem.Events.compoundCancelled.Invoke(this);
        }
    }

    /// <summary>
    /// Unavailable or foreign buttons are ignored, and a full inventory with no reservations
    /// reports inventoryFull instead. If the newest prediction expects this ingredient, the click
    /// extends it. If the click repeats that prediction's current step past its first, it is
    /// dropped. In every other case a new prediction starts with this button.
    /// </summary>
    protected void OnIngredientClicked(IngredientButton ingredientButton)
    {
        if (!ingredientButton.WillBeAvailable()) { return; }
        if (!IsForMe(ingredientButton))
        {
            Debug.Log("Is not for me");
            return;
        }

        if (Hero.Instance.Inventory.IsFull() && Hero.Instance.Inventory.NumberOfReservations() == 0)
        {
            Debug.Log("Inventory Full");
            GameEventSystem.Events.inventoryFull.Invoke(GetLootProductOf(ingredientButton));
            return;
        }

        PredictedCompound currentPredicted = predictedCompounds.Count > 0 ? predictedCompounds.Last() : null;

        if (currentPredicted != null && currentPredicted.WillContinueRecipe() && currentPredicted.WillExpectIngredient(ingredientButton))
        {
            currentPredicted.ContinueRecipePredictionWith(ingredientButton);
            return;
        }

        if (currentPredicted != null && currentPredicted.predictionStep >= 1
            && currentPredicted.IsCurrentPredictionStep(ingredientButton))
        {
            return;
        }

        // A single prediction already past step 0 with nothing being worked becomes the work
        // compound before a new prediction is queued behind it.
        if (IsAwaitingOnCurrentRecipe() && currentWorkCompound == null)
        {
            currentWorkCompound = currentPredicted;
        }

        if (currentPredicted != null && !currentPredicted.WillBeOnLastStep())
        {
            if (currentWorkCompound != null)
            {
                // An unfinished prediction is abandoned: once the work compound reaches that
                // prediction's step, it is cleared as notExpected. Both are captured, so the check
                // follows the current work compound, and ends without a clear once none is worked.
                this.DelayUntil(() => currentWorkCompound == null || currentWorkCompound.WorkStep() == currentPredicted.predictionStep, () => { if (currentWorkCompound != null) ClearWorkCompound(PredictedCompound.predictionCompoundStepResult.notExpected); });
            }
        }


        {
            // Built from recipes.GetCopy(), linked to this assembler and appended before its first
            // ingredient is applied. Names run Prediction_0, Prediction_1 and so on.
            PredictedCompound newPredicted = new PredictedCompound();
            newPredicted.InitWithAcceptableRecipes(recipes.GetCopy());
            newPredicted.parentAssembler = this;
            predictedCompounds.Add(newPredicted);

            newPredicted.ContinueRecipePredictionWith(ingredientButton);
            newPredicted.name = "Prediction_" + debugCount++;
        }
    }
    
    /// <summary>
    /// True only for exactly one queued prediction that has moved past step 0. With two queued, the
    /// result is false whatever their steps.
    /// </summary>
    public bool IsAwaitingOnCurrentRecipe()
    {
        return predictedCompounds.Count == 1 && predictedCompounds[0].predictionStep > 0;
    }

    public bool CanLoot(Product product)
    {
        if (!product) return false;
        return GetRecipeThatLoots(product) != null;
    }

    /// <summary>
    /// Scans from the last recipe down, so when several recipes loot the same product, the one
    /// latest in the array wins.
    /// </summary>
    protected CompoundRecipe GetRecipeThatLoots(Product product)
    {
        if (!product) return null;

        for (var i = recipes.Length - 1; i >= 0; i--)
        {
            if (recipes[i].lootResult.product == product)
            {
                return recipes[i];
            }
        }

        return null;
    }

    public List<IngredientButton> GetRequiredIngredientButtonsToLoot(Product product)
    {
        List<IngredientButton> res = new List<IngredientButton>();
        CompoundRecipe recipe = GetRecipeThatLoots(product);
        if (recipe == null) return res;
        foreach (var step in recipe.steps)
        {
            res.Add(step.button);
        }

        return res;
    }

    /// <summary>
    /// Returns the loot of the first recipe, in array order, that uses the button in any step, or
    /// null. GetRecipeThatLoots scans the other way, so the two can land on different recipes.
    /// </summary>
    public Product GetLootProductOf(IngredientButton ingredient)
    {
        for (int i = 0; i < recipes.Length; i++)
        {
            foreach (CompoundRecipe.Step step in recipes[i].steps)
            {
                if (step.button == ingredient)
                {
                   return recipes[i].lootResult.product;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Adds one product per matching step, so a recipe using the button in two steps contributes
    /// its product twice.
    /// </summary>
    public List<Product> GetLootProductsOf(IngredientButton ingredient)
    {
        List<Product> res = new List<Product>();
        for (int i = 0; i < recipes.Length; i++)
        {
            foreach (CompoundRecipe.Step step in recipes[i].steps)
            {
                if (step.button == ingredient)
                {
                   res.Add(recipes[i].lootResult.product);
                }
            }
        }

        return res;
    }

    public CompoundRecipe[] GetRecipes() => recipes;

    /// <summary>
    /// Goes from the button to its first recipe's product, then to the last recipe looting that
    /// product, and returns that recipe's first step button. Example: a button used only in recipe
    /// 1, which loots P, yields step 0 of the last recipe looting P.
    /// </summary>
    public IngredientButton GetFirstIngredientFor(IngredientButton ingredientButton)
    {
        return GetRecipeThatLoots(GetLootProductOf(ingredientButton)).steps[0].button;
    }
}
