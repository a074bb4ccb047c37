/*
 * Writes a console line for each of a fixed set of game events, so the order of events can be
 * followed while playing. Awake subscribes one logging lambda per event inside a GameEventSystem
 * context for this component, and OnDestroy calls UnregisterFromAllEvents with this component.
 * CheckListeningToAll uses reflection on EventHolder to report events whose persistent
 * (inspector-assigned) listeners do not include this object.
 */
using System.Reflection;
using ELRENOR;
using UnityEngine;
using UnityEngine.Events;

public class GameLog : ELRENORMono
{
	protected void Awake()
	{
		// The listeners added in this block are registered under this component's context, and
		// OnDestroy's UnregisterFromAllEvents(this) call is the matching teardown.
		using (GameEventSystem.Context(this))
		{
			EventHolder events = GameEventSystem.Events;
			events.stationClicked.AddListener(p => LogEvent("stationClicked " + p));
			events.productClicked.AddListener(p => LogEvent("productClicked " +p));
			events.ingredientClicked.AddListener((p)=>LogEvent("ingredientClicked " +p));
			events.restockClicked.AddListener(p=>LogEvent("restockClicked "+p));
			events.restock.AddListener(p=>LogEvent("restock "+p));
			events.workFinished.AddListener(p=>LogEvent("workFinished "+p));
			events.compoundStepFinished.AddListener(p=>LogEvent("compoundFinished "+p));
			events.compoundStep.AddListener(p=>LogEvent("compoundStep "+p));
			events.compoundFirstStep.AddListener(p=>LogEvent("compoundStart "+p));
			events.loot.AddListener(p=>LogEvent("loot " + p));
			events.spawnCustomer.AddListener(p=>LogEvent("spawnCustomer "+p));
			events.endOfShift.AddListener(()=>LogEvent("endOfShift"));
			events.levelFinished.AddListener(()=>LogEvent("levelFinished"));
		}
	}

	private void OnDestroy()
	{
		GameEventSystem.UnregisterFromAllEvents(this);
	}

	private void CheckListeningToAll()
	{
		// Check that we are listening to all existing events
		FieldInfo[] fields = typeof(EventHolder).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        EventHolder events = GameEventSystem.Events;
		foreach (var field in fields)
		{
			// Fields that are not UnityEvents give null here; each one is reported and skipped,
			// and the scan carries on.
			UnityEventBase eventBase = field.GetValue(events) as UnityEventBase;
			if (eventBase == null)
			{
				Debug.LogError("Can't get "+field.Name+" event");
				continue;
			}
			bool ok = false;
			int listenerCount = eventBase.GetPersistentEventCount();
			string tempString = field.Name + " is listened by ";
			if (listenerCount==0)
			{
				tempString += " no one";
			}
			for (int j = 0; j < listenerCount; j++)
			{
				// The scan stops at the first target that is this component, and the gathered
				// names are only printed when no match was found.
				Object target = eventBase.GetPersistentTarget(j);
				tempString += " "+target.name;
				if (target == this)
				{
					ok = true;
					break;
				}
			}
			if (!ok)
			{
				Debug.LogError("LOG is not listening to "+field.Name+" please add it.");
				Debug.Log(tempString);
			}
		}
	}
	
	private void LogEvent(string eventMessage)
	{
		Debug.Log("Received event "+eventMessage);
	}
}
