/*
 * Wraps a Unity Button for map buttons. Awake replaces any click listeners with OnButtonClicked
 * and starts the button non-interactable. A click blocks popup input and records Index. Unlock
 * enables the button and switches its locked and interactable graphics by IsInteractable.
 */
using System;
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

public abstract class THWorldMapButton : THMapButtonBase {
	/// <summary>
	/// Stays -1 until a map button has been clicked.
	/// </summary>
	public static int LastSelectedWorldMapButton { get; private set; } = -1;
	public int Index { get; set; }
	
	protected Button _button;
	[SerializeField] protected GameObject _graphicsLocked, _graphicsInteractable;

	[RequireBaseCall]
	protected virtual void Awake() {
		_button = GetComponent<Button>();
		_button.onClick.RemoveAllListeners();
		_button.onClick.AddListener(OnButtonClicked);
		_button.interactable = false;
		var navigation = Navigation.defaultNavigation;
		// No navigation targets are set here.
		navigation.mode = Navigation.Mode.Explicit;
		_button.navigation = navigation;
	}

	public void Select() {
		// Select can run before Awake, so the Button is fetched on demand.
		if(!_button)
			_button = GetComponent<Button>();
		_button.Select();
	}

	public override void OnButtonClicked() {
		PopupBaseWindow.BlockInput = true;
		LastSelectedWorldMapButton = Index;
	}

	public override void Unlock() {
		_button.interactable = true;
		base.Unlock();
		if (_graphicsLocked != null) {
			_graphicsLocked.SetActive(!IsInteractable);
		}

		if (_graphicsInteractable != null) {
			_graphicsInteractable.SetActive(IsInteractable);
		}

		if (IsUnlocked) {
			// Only a button whose unlocked flag is saved becomes the EventSystem selection.
			UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(this.gameObject);
		}
	}
	
	public void Toggle(bool active) {
		// Toggle can never enable a button that is not interactable.
		_button.interactable = active && IsInteractable;
	}

}
