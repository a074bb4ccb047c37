/*
 * Links a mini-game to a customer: the customer stops updating while the game runs, and each
 * gesture popup is placed on screen over one of the customer's station points. Finishing before
 * the deadline raises mood and raises a quick-action event.
 */
using ELRENOR;
using UnityEngine;

public class CustomerSimpleGameDataProvider : ISimpleGameDataProvider
{
	private readonly Customer customer;

	public CustomerSimpleGameDataProvider(Customer customer)
	{
		this.customer = customer;
	}

	public void OnStartGame()
	{
		if (customer)
		{
			customer.SetUpdatable(false);
		}
	}

	public void OnEndGame(int quickActionDeadLine)
	{
		if (customer)
		{
			// The deadline is the level time at start plus quickActionTime, as set by
			// SimpleGameRunner.Execute.
			if (LevelScheduler.levelTime < quickActionDeadLine)
			{
				customer.mood.IncreaseMood(CustomerMood.MoodSource.Station, 1);
				GameEventSystem.Events.quickAction.Invoke(customer);
			}
			customer.SetUpdatable(true);
		}
	}

	public void OnNewGesture(int index, BaseGesture gesture)
	{
		// Projects the station point chosen for this gesture index to screen space through the
		// main camera.
		gesture.transform.position = RectTransformUtility.WorldToScreenPoint(Camera.main, customer.currentStation.simpleGamePoint.Modulo(index).WorldPosition);
	}

    public BaseGesture GetPrefab(GestureType paramGestureType)
    {
        return ScriptableObjectSingleton<GameParameters>.Instance.GetPrefabForGesture(paramGestureType);
    }
}
