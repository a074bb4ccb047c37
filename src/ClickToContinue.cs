/*
 * Drives a "continue" prompt. On Start it shows the localized tap text on touch devices or the
 * click text otherwise, and listens for dialog shown, dialog skipped and cinematic skipped. Each
 * handler resets the two other animator triggers before setting its own, so only one of show, hide
 * or reset is pending. A shown dialog lets the screen sleep under system settings, a skipped one
 * keeps it awake, and OnDestroy removes all listeners.
 */
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Serialization;
using UnityEngine.Timeline;

[RequireComponent(typeof(TextMeshProUGUI))]
public class ClickToContinue : MonoBehaviour
{
	[SerializeField]
	[LocalizedText]
	string handheldText = "Tap to continue";

	[SerializeField]
	[LocalizedText]
	string mouseClickText = "Click to continue";

	static readonly int hideTrigger = Animator.StringToHash("hide");
	static readonly int showTrigger = Animator.StringToHash("show");
	static readonly int resetTrigger = Animator.StringToHash("reset");

	Animator animator;

	void Start()
	{
		animator = GetComponent<Animator>();
		using (GameEventSystem.Context(this))
		{
			var evt = GameEventSystem.Events;
			evt.dialogSkipped.AddListener(OnDialogSkipped);
			evt.cinematicSkipped.AddListener(OnCinematicSkipped);
			evt.dialogShown.AddListener(OnDialogShown);
		}

		var tmpText = GetComponent<TextMeshProUGUI>();

		// Touch support picks the text once at start; it is not updated later.
		tmpText.SetText(Input.touchSupported ? Localization.Localize(handheldText) : Localization.Localize(mouseClickText));
	}

	void OnDialogShown()
	{
		animator.ResetTrigger(resetTrigger);
		animator.ResetTrigger(hideTrigger);

		animator.SetTrigger(showTrigger);

		Screen.sleepTimeout = SleepTimeout.SystemSetting;
	}

	void OnCinematicSkipped()
	{
		animator.ResetTrigger(showTrigger);
		animator.ResetTrigger(hideTrigger);

		animator.SetTrigger(resetTrigger);
	}

	void OnDialogSkipped()
	{
		animator.ResetTrigger(resetTrigger);
		animator.ResetTrigger(showTrigger);

		animator.SetTrigger(hideTrigger);

		// Keeps the screen awake after a dialog is skipped, until the next dialog restores the
		// system sleep setting.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	void OnDestroy()
	{
		GameEventSystem.UnregisterFromAllEvents(this);
	}
}
