/*
 * Pause popup that freezes play, blocks pointer input and muffles music while open, and lets the
 * player change volume, quality, hints and full screen, or leave the level through confirmation
 * dialogs. The static OnPauseClicked toggles it: it opens a new instance through PopupManager when
 * not paused and closes the stored one when paused. PauseManager.IsPaused is set in OnOpening and
 * cleared in OnClosed. OnEnable copies current settings into the controls under the initializing
 * flag so their change handlers don't write them back. The tab buttons share one property whose
 * low flag bit drives the expand and shrink animation.
 */
using System;
using PellaNo;
using ELRENOR;
using MiveRix;
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PauseMenu : PopupBaseWindow {

	/// <summary>
	/// Instance opened by ToggleOpenInCanvas and closed by the next toggle while paused.
	/// </summary>
	static PauseMenu menu;
	int expandTriggerID = Animator.StringToHash("extend");
	int shrinkTriggerID = Animator.StringToHash("shrink");
	int _windowedWidth = -1;
	int _windowedHeight = -1;
	/// <summary>
	/// Volume range the sliders map onto linearly: a slider runs 0 to 1, so a stored -20 puts it at
	/// 0.75 and a slider at 0.75 sends -20.
	/// </summary>
	const float minVolume = -80;
	const float maxVolume = 0;

	/// <summary>
	/// The low bit means the panel is expanded: None is 0, and every tab sets that bit plus its
	/// own, giving How to 1, settings 3 and our games 5.
	/// </summary>
	[Flags]
	enum CurrentTab {
		None = 0,

		Howto = 1,
		settings = 2 | 1,
		OurGames = 4 | 1
	}

	[SerializeField] private Slider musicSlider;
	[SerializeField] private Slider soundSlider;
	[SerializeField] private Toggle showHintsToggle;
	[SerializeField] private Toggle fullScreenToggle;
	[SerializeField] private Toggle highQualityToggle;
	[SerializeField] private Slider qualitySlider;
	[SerializeField] private SFX OnTabsOpenedSFX; 
	[SerializeField] private SFX OnTabsClosedSFX;
	[SerializeField] GameObject restoreButton;
	[SerializeField] GameObject supportButton;
	[SerializeField] GameObject backToMapButton;
	[SerializeField] GameObject quitButton;
	[SerializeField] HorizontalOrVerticalLayoutGroup _howToPlayLayoutGroup;
	[SerializeField] TextMeshProUGUI versionText;
	[SerializeField] private string facebookURL;
	[SerializeField] private GameObject facebookButton;
	private string noKey = "GUI_Global_No";
	private string yesKey = "GUI_Global_Yes";

	[SerializeField] string
		supportURL = "https://support.example/contact-us";

	static ObjectiveGauge objectiveGauge;

	bool expanded = false;
	public static bool IsOpen;

	BasePopupDialog dialog;

	/// <summary>
	/// Answers index the {no, yes} array passed to Init, so 1 force-closes the dialog and closes
	/// the menu with a restart callback. Clearing dialog afterwards stops Close from waiting on it.
	/// </summary>
	void OnTryAgainDialogAnswer(int answerIndex) {
		if (answerIndex == 1) {
			dialog.ForceClose();
			Close(LevelScheduler.RestartLevel);
		} else
			dialog.Close();
		dialog = null;
	}

	/// <summary>
	/// Index 0 is no and just dismisses the dialog; any other answer force-closes it and leaves for
	/// the map.
	/// </summary>
	void OnGotoMapAnswer(int answerIndex) {
		if (answerIndex == 0) {
			dialog.Close();
		} else {
			dialog.ForceClose();
			GotoMap();
		}
		dialog = null;
	}

	/// <summary>
	/// Pause state picks the direction, since OnOpening sets it and OnClosed clears it.
	/// </summary>
	static void ToggleOpenInCanvas(Canvas canvas)
	{
		if (PauseManager.IsPaused)
		{
			menu.Close();
		}
		else
		{
			menu = PopupManager.PopWindow<PauseMenu>(PopupManager.popupList.pauseMenu, false, canvas);
			IsOpen = true;
		}
	}

	public static void OnPauseClicked() {
		ToggleOpenInCanvas(null);
	}

	bool Expanded {
		get {
			return expanded;
		}
		set {
			// Keeps repeated assignments from re-firing the animator trigger and the sound.
			if (expanded == value) return;
			SetTrigger((value) ? expandTriggerID : shrinkTriggerID);
			ELRENOR.SFXSingletonPlayer.Instance.Play((value) ? OnTabsOpenedSFX : OnTabsClosedSFX, audioMixerGroup);
			expanded = value;
		}
	}

	void OnEnable() {
		// Setting a Slider value or a Toggle isOn raises its change event, so the handlers below
		// return early while this is true.
		initializing = true;
		versionText.text = ApplicationParameters.GetVersionNumber();
		var am = ELRENOR.Singleton<AudioManager>.Instance;
		// Without an AudioManager the sliders are left inert, since their handlers would have
		// nothing to call.
		if (am) {
			SetSlider(musicSlider, am.GetGlobalMusicVolume());
			SetSlider(soundSlider, am.GetGlobalSFXVolume());
		} else {
			musicSlider.interactable = false;
			soundSlider.interactable = false;
		}
		// Hidden on mobile first, so the activeSelf check below skips syncing it there.
		if (Application.isMobilePlatform) {
			fullScreenToggle.gameObject.SetActive(false);
		}
		if (fullScreenToggle.gameObject.activeSelf)
		{
			fullScreenToggle.isOn = Screen.fullScreenMode == FullScreenMode.FullScreenWindow;
		}

		if (highQualityToggle.gameObject.activeSelf)
		{
			highQualityToggle.isOn = PerformanceManager.IsHD();
		}
		// Three whole-number steps, 0 to 2, matching the integer cast of the current quality.
		qualitySlider.minValue = 0;
		qualitySlider.maxValue = 2;
		qualitySlider.wholeNumbers = true;
		qualitySlider.value = (int)PerformanceManager.CurrentQuality;
		showHintsToggle.isOn = HintManager.GlobalShowHintsOption;
		initializing = false;
	}

	void SetSlider(Slider slider, float f) {
		slider.value = Mathf.InverseLerp(minVolume, maxVolume, f);
	}

	public override void Close() {
		// An open confirmation dialog is closed first and the menu closes in its callback; IsOpen
		// is cleared at once either way.
		if (dialog) {
			dialog.Close(() => base.Close());
		} else {
			base.Close();
		}
		IsOpen = false;
	}

	public override void OnOpening() {
		PauseManager.IsPaused = true;
		if (ELRENOR.Singleton<PointerManager>.Instance) ELRENOR.Singleton<PointerManager>.Instance.SetBlockTo((int)PointerManager.eBlockedBy.Pause_Menu, true);

		// The low pass is applied only when a LevelScheduler exists, but OnClosing resets it to
		// 22000 regardless.
		if (ELRENOR.Singleton<LevelScheduler>.Instance) ELRENOR.Singleton<MusicManager>.Instance.LowPassMusic(2000);
		// Restore and support are always hidden here; the social link follows the config switch
		// for external links, the map button appears only after the intro is complete, and quit is
		// hidden on mobile.
		restoreButton.SetActive(false);
		supportButton.SetActive(false);
		facebookButton.SetActive(!(PersistentSingleton<Config>.Instance.isDisableExternalLinks));
		backToMapButton.SetActive(MiveRix.Singleton<SylaZo.Scripts.IntroFlowManager>.Instance.IntroCompleted());
		quitButton.SetActive(!Application.isMobilePlatform);
		base.OnOpening();
	}

	public override void OnOpened() {
		base.OnOpened();
		// Credits closes the menu; OnClosing removes this listener together with every other
		// registration of this object.
		using (var context = GameEventSystem.Context(this)) {
			((EventHolder)context).creditsClicked.AddListener(Close);
		}

	}

	public override void OnClosing() {
		PlayOnClosedSFX();
		ELRENOR.Singleton<MusicManager>.Instance.LowPassMusic(22000);
		GameEventSystem.UnregisterFromAllEvents(this);

	}

	public override void OnClosed() {
		PauseManager.IsPaused = false;
		if(ELRENOR.Singleton<PointerManager>.Instance) ELRENOR.Singleton<PointerManager>.Instance.SetBlockTo((int)PointerManager.eBlockedBy.Pause_Menu,false);
		base.OnClosed();
	}

	public void OnFacebookButtonClicked()
	{
		currentTab = CurrentTab.None;
		Application.OpenURL(facebookURL);
	}

	public void OnSupportButtonClicked() {
		currentTab = CurrentTab.None;
		ghsdk.Promotion.enforce(ghsdk.PromotionEvent.LevelEndLost(new ghsdk.Level(50, 50, ghsdk.LevelType.CANDY)));
	}

	public void OnContinueButtonClicked() {
		currentTab = CurrentTab.None;
		GameEventSystem.Events.pauseClicked.Invoke();
	}

	public void OnCreditsButtonClicked() {
		currentTab = CurrentTab.None;
		GameEventSystem.Events.creditsClicked.Invoke();
	}

	public void OnGotoMapButtonClicked() {
		currentTab = CurrentTab.None;
		// Kept in the field so the answer handler and Close can reach the dialog.
		dialog = PopupManager.PopWindow<TMPPopupDialog>(PopupManager.popupList.dialogPopup, false,null);
		dialog.Init(OnGotoMapAnswer, "GUI_BackToMap_Title", "GUI_BackToMap_Content", new string[] {noKey,yesKey});
	}

	private void GotoMap() {
		// Stopping the level and loading the map are passed to Close as its callback rather than
		// run here.
		IsOpen = false;
		Close(() => {
			LevelScheduler.StopCurrentLevel();
			LevelsManifest.LoadWorldMap();
		});
	}

	public void OnTryAgainButtonClicked() {
		IsOpen = false;
		currentTab = CurrentTab.None;
		dialog = PopupManager.PopWindow<TMPPopupDialog>(PopupManager.popupList.dialogPopup, false, null);
		dialog.Init(OnTryAgainDialogAnswer, "GUI_TryAgain_Title", "GUI_TryAgain_Content", new string[] { noKey, yesKey });
	}

	public void OnQuitApplicationClicked() {
		IsOpen = false;
		currentTab = CurrentTab.None;
		dialog = PopupManager.PopWindow<TMPPopupDialog>(PopupManager.popupList.dialogPopup, false, null);
		dialog.Init(OnQuitDialogAnswer, "GUI_Quit_Title","GUI_Quit_Content",new string[]{noKey,yesKey} );
	}

	void OnQuitDialogAnswer(int answerIndex) {
		// The dialog closes on either answer; quitting happens in its close callback and only on
		// index 1.
		dialog.Close(() => {
			if (answerIndex == 1) { Application.Quit(); }
			dialog = null;
		});
	}

	public void RestorePurchase(){
		currentTab = CurrentTab.None;
		IAPManager.RestorePurchase();
	}

	bool initializing = false;

	/// <summary>
	/// The slider passes its float value, which with whole numbers on is 0, 1 or 2.
	/// </summary>
	public void OnQualityChanged(float f) {
		if (initializing) return;
		PerformanceManager.UserSetQuality(f);
	}

	/// <summary>
	/// Maps the slider back linearly, so 0.5 gives -40.
	/// </summary>
	public void OnMusicVolumeChanged(float f) {
		if (initializing) return;
		if (ELRENOR.Singleton<AudioManager>.Instance) ELRENOR.Singleton<AudioManager>.Instance.ChangeGlobalMusicVolume(Mathf.Lerp(minVolume, maxVolume, f));
	}

	public void OnSoundVolumeChanged(float f) {
		if (initializing) return;
		if (ELRENOR.Singleton<AudioManager>.Instance) ELRENOR.Singleton<AudioManager>.Instance.ChangeGlobalSFXVolume(Mathf.Lerp(minVolume, maxVolume, f));
	}

	public void OnShowHintsToggle(bool value) {
		if (initializing) return;
		HintManager.GlobalShowHintsOption = value;
	}

	public void OnFullScreenToggle(bool value) {
		if (initializing) return;
		// Going windowed only changes the mode; going full screen also sets the resolution to the
		// display's rendering size.
		Screen.fullScreenMode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed;
		if (value)
		{
			Screen.SetResolution(Display.main.renderingWidth, Display.main.renderingHeight, FullScreenMode.FullScreenWindow); 
		}

	}

	public void OnHighQualityToggle(bool value)
	{
		if (initializing) return;
		PerformanceManager.UserSetQuality(value);
	}

	CurrentTab currentTab {
		get {
			return ctab;
		}
		set {
			// Choosing the open tab again closes it, returning to None and shrinking.
			if (ctab == value) {
				ctab = CurrentTab.None;
				Expanded = false;
				return;
			}
			// Expansion changes only when the low bit differs: None to settings (0 to 3) expands,
			// settings to our games (3 to 5) stays expanded, and a button setting None from 3
			// shrinks.
			var cTest = (int)value & 0b01;
			var pTest = (int)ctab & 0b01;
			if (cTest != pTest) {
				Expanded = cTest == 0b01;
			}
			ctab = value;
		}
	}

	CurrentTab ctab;

	public void OnHowToPlayButtonClicked() {
		GameEventSystem.Events.howToPlayPressed.Invoke();
		
		// The layout is rebuilt at once, then the group is disabled and re-enabled through
		// DelayExec with zero delay.
		LayoutRebuilder.ForceRebuildLayoutImmediate(_howToPlayLayoutGroup.GetComponent<RectTransform>());
		_howToPlayLayoutGroup.enabled = false;
		this.DelayExec(0, () => _howToPlayLayoutGroup.enabled = true);
		currentTab = CurrentTab.Howto;
	}

	public void OnSettingsButtonClicked() {
		currentTab = CurrentTab.settings;
	}

	public void OnOurGameClicked() {
		currentTab = CurrentTab.OurGames;
	}
}
