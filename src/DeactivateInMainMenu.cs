/*
 * Hides its object outside gameplay. It starts hidden, reappears when a level or a shop visit
 * ends, and hides when the shop starts. When the loading screen closes, it shows only inside a
 * level that is not listed in _alsoDeactivateIn.
 */
using System;
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;

public class DeactivateInMainMenu : MonoBehaviour {
	

	void Awake () {
		GameEventSystem.Events.requestCloseLoadingScreen.AddListener(OnLoadingDone, this);
		GameEventSystem.Events.startOfShop.AddListener(OnShopStarted, this);
		GameEventSystem.Events.shoppingFinished.AddListener(OnShopFinished, this);
		GameEventSystem.Events.levelFinished.AddListener(OnLevelFinished, this);
		
		gameObject.SetActive(false);
	}

	private void OnLevelFinished() {
		gameObject.SetActive(true);
	}

	private void OnShopFinished() {
		gameObject.SetActive(true);
	}

	private void OnShopStarted() {
		gameObject.SetActive(false);
	}
	
	[SerializeField] private List<LevelBalancing> _alsoDeactivateIn = new List<LevelBalancing>();

	private void OnLoadingDone()
	{
		// No LevelScheduler instance means no level is loaded, so the object stays hidden.
		if (LevelScheduler.Instance != null)
		{
			gameObject.SetActive(!_alsoDeactivateIn.Contains(LevelScheduler.Instance.CurrentLevel));
		}		
		else
		{
			gameObject.SetActive(false);
		}
	}
}
