/*
 * Assigns a luggage to a customer. If nested constraints exist, it delegates to one of them chosen
 * at random, which may nest further; otherwise it picks a random luggage from its own list.
 */
using System;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;
using UnityEngine.Serialization;

public class LuggageConstraint : CustomerConstraint
{
	public bool HasNoConstraint()
	{
		return compositeConstraint == null || compositeConstraint.Length == 0;
	}

	public bool HasNoLuggage()
	{
		return luggages == null || luggages.Length == 0;
	}

	public override void FulFill(Customer customer)
	{
		if (customer.LuggageHasBeenSet)
		{
			// A customer can be given luggage only once; a second call throws.
			throw new Exception("customer " + customer.name + " already has been set a luggage");
		}

		if (compositeConstraint != null && compositeConstraint.Length > 0)
		{
			var constraint = compositeConstraint.GetElementAtRandomIndex();
			if (constraint)
			{
				constraint.FulFill(customer);
			}
			else
			{
				// A null entry picked from the nested list leaves the customer with no luggage.
				customer.Luggage = null;
			}
		}
		else
		{
			customer.Luggage = luggages.Length > 0 ? luggages.GetElementAtRandomIndex() : null;
		}
	}
	
	[ConditionalHideFunction(nameof(HasNoConstraint), true)]
	[SerializeField] private Luggage[] luggages;
	
	[FormerlySerializedAs("otherConstraints")]
	[ConditionalHideFunction(nameof(HasNoLuggage), true)]
	[SerializeField] private LuggageConstraint[] compositeConstraint;
}
