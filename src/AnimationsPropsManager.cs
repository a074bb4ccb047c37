/*
 * Pools the prop objects spawned for animations, keyed by their source prefab. Live props sit in
 * propsInstances. ReleaseProp moves a prop to propsPool, deactivated and unparented, and
 * CreateProp reuses a pooled prop of the same prefab before it instantiates a new one. Both lists
 * are destroyed and emptied when the clear-level event fires; the first CreateProp call subscribes
 * to that event.
 */
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;

public static class AnimationsPropsManager
{
	private static readonly List<AnimationProp> propsInstances = new List<AnimationProp>();
	private static readonly List<AnimationProp> propsPool = new List<AnimationProp>();

	private static bool registered;
	private static AnimationProp CreateProp(GameObject prefab)
	{
	    // The flag stops the clear-level listener from being added more than once.
	    if (!registered)
	    {
	        registered = true;
	        GameEventSystem.Events.onClearLevel.AddListener(DestroyAll, registered);
	    }

		AnimationProp instance = null;

		// Scans the pool from the end and takes the first prop made from the same prefab, removing
		// it so it cannot be handed out twice.
		int i = propsPool.Count;
		while (--i >= 0)
		{
			AnimationProp propItem = propsPool[i];
			if (propItem.prefab == prefab)
			{
				propsPool.RemoveAt(i);
				instance = propItem;
				break;
			}

		}

		if (!instance)
		{
			GameObject newProp = Object.Instantiate(prefab);
			instance = newProp.GetComponent<AnimationProp>();
			// An instance of a prefab that has no AnimationProp component gets one added.
			if (!instance) instance = newProp.AddComponent<AnimationProp>();
		}

		instance.prefab = prefab;
		propsInstances.Add(instance);
		return instance;
	}

	/// <summary>
	/// With pickupExistingOne set, returns the first live, unlocked prop of this prefab, whether it
	/// is carried or on the ground, without locking it. If none is found it logs an error and falls
	/// back to CreateProp.
	/// </summary>
	public static AnimationProp GetProp(GameObject prefab, bool pickupExistingOne)
	{
		// Le prefab que l'animation veut utiliser en prop. (genre un shaker de cocktail)
	    if (pickupExistingOne)
	    {
            Debug.Log("Tying to pickup a " + prefab.name + " instance");
            // on doit aller chercher une instance dans la scene 
	        foreach (var propsInstance in propsInstances)
	        {
	            if (propsInstance && propsInstance.prefab == prefab && !propsInstance.locked)
	            {
                    Debug.Log("Picking it up from " + (propsInstance.carrier ? propsInstance.carrier.name : "the ground"));
                    return propsInstance;
	            }
	        }

	        Debug.LogError("Could not pickup "+prefab.name+" instance");
	    }

        return CreateProp(prefab);
	}

	/// <summary>
	/// Only props found in propsInstances are unlocked, dropped, deactivated and pooled; any other
	/// prop is only logged.
	/// </summary>
	public static void ReleaseProp(AnimationProp prop)
	{
		if (!prop)
		{
			Debug.Log("That's not a prop " + prop.HierarchyPath());
			return;
		}
        int i = propsInstances.Count;
		while (--i >= 0)
		{
			if (propsInstances[i] == prop)
			{
				prop.locked = false;
				propsInstances.RemoveAt(i);
				propsPool.Add(prop);
			    prop.Drop();
			    prop.gameObject.SetActive(false);
				return;
			}
		}

        Debug.Log("That's not my prop " + prop.HierarchyPath());
    }

	private static void DestroyList(List<AnimationProp> props)
	{
		foreach (AnimationProp prop in props)
		{
			if (prop && prop.gameObject)
			{
				Object.Destroy(prop.gameObject);
			}
			else
			{
				Debug.LogError("What is this dead object in props list? ");
			}
		}
		props.Clear();
	}

	public static void DestroyAll()
	{
		DestroyList(propsInstances);
		DestroyList(propsPool);
	}
}
