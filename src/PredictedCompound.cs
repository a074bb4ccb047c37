/*
 * Tracks one compound built from ingredient clicks, keeping the recipes still consistent with
 * those clicks and two positions: predictionStep, how many ingredients have been accepted ahead of
 * the work, and the leading recipe's currentStep, how far the real work has gone.
 * InitWithAcceptableRecipes reserves an inventory slot for the first recipe.
 * ContinueRecipePredictionWith filters the recipes by a new ingredient, predicts its stock use and
 * advances predictionStep, while WorkOnPredictedCompound adds an ingredient to every recipe and
 * consumes stock. ClearReservation frees the slot and marks the compound cancelled.
 */
using System;
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;

[Serializable]
public class PredictedCompound
{
	/// <summary>
	/// Index 0 is the leading recipe used for the reservation, the work step, restocking and the
	/// last-step checks.
	/// </summary>
	private List<CompoundRecipe> acceptableRecipes = new List<CompoundRecipe>();
	public List<CompoundRecipe> GetAcceptableRecipes()
	{
		return acceptableRecipes;
	}

	public bool cancelled;
	public Inventory.Slot inventorySlot;
	public string name;
	public CompoundAssembler parentAssembler;
	public int predictionStep;
	private Inventory.CompoundReservation inventoryReservation;

	public string ToString()
	{
		int acceptableCount = AcceptableRecipesCount();
		int workStep = WorkStep();
		string workStepString = (workStep >= 0 ? workStep.ToString() : "No recipe");
		return "--" + name + "--" + "\n" + "[Acceptable :" + acceptableCount + "]" + "\n" + "[Predicted step :" +
		              predictionStep + "]" + "\n" + "[Workstep :" + workStepString + "]";
	}

	public enum predictionCompoundStepResult
	{
		notExpected,
		completed,
		awaiting,
		interrupted,
		nextstep,
		inprogress
	}

	public int AcceptableRecipesCount()
	{
		if (acceptableRecipes == null)
			return 0;
		return acceptableRecipes.Count;
	}

	/// <summary>
	/// The array must be non-empty, since the reservation is built from its first recipe; the slot
	/// is kept so ClearReservation can empty it.
	/// </summary>
	public void InitWithAcceptableRecipes(CompoundRecipe[] acceptable)
	{
		acceptableRecipes.AddRange(acceptable);
		inventoryReservation = new Inventory.CompoundReservation(acceptable[0]);
		inventorySlot = Hero.Instance.Inventory.ReserveSlot(inventoryReservation);
	}

	public void ClearReservation()
	{
		// Cancelled is set even if no slot is held, which alone makes WillContinueRecipe false.
		cancelled = true;
		if (inventorySlot != null)
		{
			inventorySlot.Empty(false);
			inventorySlot = null;
		}
		inventoryReservation = null;
	}

	/// <summary>
	/// Gives one unit back to each stocked button used by steps the leading recipe has already
	/// worked, e.g. currentStep 2 returns one to the buttons of steps 0 and 1.
	/// </summary>
	public void RestockButtons()
	{
		if (AcceptableRecipesCount() > 0)
		{
			CompoundRecipe compoundRecipe = acceptableRecipes[0];
			if (compoundRecipe.currentStep > 0)
			{
				for (int i = 0; i < compoundRecipe.currentStep; i++)
				{
					CompoundRecipe.Step step = compoundRecipe.steps[i];
					if (step.button.hasStock)
					{
					  step.button.CurrentQuantity++;
					  step.button.CheckMaterialForQuantity();
					}
				}
			}
		}
	}

	/// <summary>
	/// Same walk over the first predictionStep steps, but only the prediction is raised, matching
	/// the PreConsumeItem made for each predicted step.
	/// </summary>
	public void PredictRestockButtons()
	{
		if (AcceptableRecipesCount() > 0 && predictionStep > 0)
		{
			CompoundRecipe compoundRecipe = acceptableRecipes[0];
			for (int i = 0; i < predictionStep; i++)
			{
				CompoundRecipe.Step step = compoundRecipe.steps[i];
				if (step.button.hasStock)
				{
					step.button.predictedQuantity++;
				}
			}
		}
	}

	public bool RecipeIsComplete()
	{
		return acceptableRecipes.Count > 0 && acceptableRecipes[0].IsOnLastStep();
	}

	public bool WillContinueRecipe()
	{
		return !cancelled && acceptableRecipes != null && acceptableRecipes.Count > 0 && !WillBeOnLastStep();
	}

	/// <summary>
	/// Indexes the first recipe without a check, so at least one recipe must remain.
	/// </summary>
	public bool WillBeOnLastStep()
	{
		return predictionStep == acceptableRecipes[0].steps.Length;
	}

	/// <summary>
	/// Checks each recipe at its own current work position; WillExpectIngredient checks at
	/// predictionStep instead.
	/// </summary>
	public bool IsExpectingIngredient(IngredientButton ingredientButton)
	{
		var i = acceptableRecipes.Count;
		while (--i >= 0)
		{
			if (acceptableRecipes[i].ExpectingIngredient(ingredientButton))
			{
				return true;
			}
		}
		return false;
	}

	public bool WillExpectIngredient(IngredientButton ingredientButton)
	{
		var i = acceptableRecipes.Count;
		while (--i >= 0)
		{
			if (acceptableRecipes[i].ExpectingIngredient(ingredientButton, predictionStep))
			{
				return true;
			}
		}
		return false;
	}

	public int WorkStep()
	{
		if (AcceptableRecipesCount() > 0)
			return acceptableRecipes[0].currentStep;
		return -1;
	}

	public predictionCompoundStepResult WorkOnPredictedCompound(
		IngredientButton ingredientButton)
	{
		predictionCompoundStepResult result = predictionCompoundStepResult.inprogress;
		if (IsExpectingIngredient(ingredientButton) == false)
		{
			Debug.LogWarning(name + " not expecting ingredient " + ingredientButton + " at step " +
			              ((acceptableRecipes != null && acceptableRecipes.Count > 0)
				              ? acceptableRecipes[0].currentStep.ToString()
				              : "unknown"));
			return predictionCompoundStepResult.notExpected;
		}

		GameEventSystem.Events.compoundStarting.Invoke(parentAssembler);
		// Step events come from the leading recipe before the ingredient is added:
		// compoundFirstStep at step 0, compoundStep for middle steps, none for the last step.
		if (acceptableRecipes.Count > 0)
		{
			int step = acceptableRecipes[0].currentStep;
			if (step == 0)
			{
				GameEventSystem.Events.compoundFirstStep.Invoke(acceptableRecipes[0].steps[step]);
			}
			else if (step < acceptableRecipes[0].steps.Length - 1)
			{
				GameEventSystem.Events.compoundStep.Invoke(acceptableRecipes[0].steps[step]);
			}

			// Every recipe gets the ingredient; a NextStep from any recipe wins over an Error from
			// others in either order, and a Completed ends the call at once after freeing the
			// reservation and consuming the item.
			foreach (CompoundRecipe recipe in acceptableRecipes)
			{
				switch (recipe.AddIngredient(ingredientButton))
				{
					case CompoundRecipe.AddResult.NextStep:
						result = predictionCompoundStepResult.nextstep;
						break;
					case CompoundRecipe.AddResult.Error:
						if (result != predictionCompoundStepResult.nextstep)
						{
							Debug.LogWarning("Error in recipe next step");
							result = predictionCompoundStepResult.notExpected;
						}

						break;
					case CompoundRecipe.AddResult.Completed:
						ClearReservation();
						ingredientButton.ConsumeItem();
						return predictionCompoundStepResult.completed;
				}

				// After the loop this holds the currentStep of the last recipe in the list.
				step = recipe.currentStep;
			}

			// Stock is consumed once per call, not per recipe. When the work has caught up with
			// the prediction, e.g. predictionStep 2 and step now 2, the result is awaiting.
			if (result == predictionCompoundStepResult.nextstep)
			{

				ingredientButton.ConsumeItem();
				if (predictionStep == step)
					result = predictionCompoundStepResult.awaiting;
			}
		}

		return result;
	}

	public void ContinueRecipePredictionWith(IngredientButton ingredientButton)
	{
		Debug.Log("Continue prediction with " + ingredientButton);
		List<CompoundRecipe> RecipeToSuppress = new List<CompoundRecipe>();

		//Find out recipes that are not ok with the new ingredient
		foreach (CompoundRecipe recipe in acceptableRecipes)
		{
			if (!recipe.ExpectingIngredient(ingredientButton, predictionStep))
			{
				RecipeToSuppress.Add(recipe);
			}
		}

		//Supress recipes that are not ok with the new ingredient
		foreach (CompoundRecipe recipe in RecipeToSuppress)
		{
			acceptableRecipes.Remove(recipe);
		}

		//if no more recipes, clear the prediction and leave.
		if (acceptableRecipes.Count == 0)
		{
			// Recipes already on their last step are not reset.
			ClearReservation();
			parentAssembler.predictedCompounds.Remove(this);
			foreach (CompoundRecipe recipe in parentAssembler.GetRecipes())
				if (!recipe.IsOnLastStep())
					recipe.Reset();
			return;
		}

		// An ingredient matching the step most recently accepted drops the whole prediction and
		// resets every recipe of the assembler, even those on their last step.
		if ((predictionStep >= 1) && IsCurrentPredictionStep(ingredientButton))
		{
			ClearReservation();
			parentAssembler.predictedCompounds.Remove(this);
			foreach (CompoundRecipe recipe in parentAssembler.GetRecipes())
				recipe.Reset();
			return;
		}

		// The reservation is pointed at each remaining recipe in turn at predictionStep; reaching
		// a recipe's last step releases it, and a cook result also empties the slot.
		foreach (CompoundRecipe recipe in acceptableRecipes)
		{
			// A recipe already on its last step has let the reservation go.
			if (inventoryReservation == null)
				break;
			inventoryReservation.compoundRecipe = recipe;
			inventoryReservation.step = predictionStep;
			if (recipe.IsLastStep(predictionStep))
			{
				if (recipe.resultType == CompoundRecipe.eCompoundResult.cook)
					inventorySlot.Empty(false);
				inventoryReservation = null;
				inventorySlot = null;
			}
		}

		// Stock use is only predicted here; the real consumption happens in
		// WorkOnPredictedCompound.
		ingredientButton.PreConsumeItem();
		predictionStep++;
	}

	public bool IsCurrentPredictionStep(IngredientButton ingredientButton)
	{
		// Uses predictionStep - 1, the step accepted last; ContinueRecipePredictionWith only calls
		// it with predictionStep of at least 1.
		foreach (CompoundRecipe recipe in acceptableRecipes)
		{
			if (recipe.ExpectingIngredient(ingredientButton, predictionStep - 1))
			{
				return true;
			}
		}
		return false;
	}

	public bool IsCurrentWorkStep(IngredientButton ingredientButton)
	{
		foreach (CompoundRecipe recipe in acceptableRecipes)
		{
			if (recipe.ExpectingIngredient(ingredientButton, WorkStep() - 1))
			{
				return true;
			}
		}
		return false;
	}

	~PredictedCompound()
	{
		// Runs at garbage collection and clears a reservation that was never cleared, logging an
		// error.
		if (inventoryReservation != null || inventorySlot != null)
		{
			Debug.LogError("Destroying a PredictedCompound before cleaning the reservation");
			ClearReservation();
		}
	}
}
