/*
 * Drives the world map menu page, where level pages sit in a horizontal scroll snap with one
 * header button and one map spline per page. Awake gathers every level button, and Start numbers
 * them and picks the button to return to, then selects it and scrolls to its page. Unlock events
 * select a newly unlocked button or open an artifact puzzle. PageDone fills the current spline
 * before announcing the next button.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using DG.Tweening;
using ELRENOR;
using MiveRix;
using TMPro;
using UI.ResultScreen;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using SylaZo.Scripts.UI.MapSplines;
using UnityEngine.UI.Extensions;
using Sirenix.OdinInspector;

/// <summary>
/// Contains level change code.
/// </summary>
public class WorldMapScreen : MainMenuPage<WorldMapScreen>, IMainMenuPage {
	
	[SerializeField] private THWorldMapPage[] _worldMapPages;
	
	[SerializeField] private MapSplineRenderer[] _mapSplines;
	
	[SerializeField] private float _afterUnlockOpenArtifactDelay = .1f;
	
	[SerializeField] private Button[] _pageSelectButtons;
	[SerializeField] private Button _backButton;
	
	[SerializeField, Required] private HorizontalScrollSnap _scrollSnap;
	[SerializeField] private GameObject _firstLevelUnlockedHint;

	[SerializeField] private float _onPageDoneSwapSpeed;
	
	private int _activeWorldMapPage;
	
	private int _selectedLevelOnReturnIndex;
	private THWorldMapButton _selectedLevelOnReturn;
	
	protected override Button BackButton => _backButton;

	public static bool GateUnlocked { get; set; } = false;
	
	private bool _newDigsiteUnlocked = false;

	public override void Show() {
		base.Show();
		_backButton.interactable = true;

		THWorldMapArtifactButton lastArtifact = TryGetLastUsedArtifactButton();
		if (lastArtifact != null) {
			lastArtifact.ShowCorrespondingArtifact();
		}
		
		// The PlayerData key makes the hint and the locked buttons appear only on the first visit.
		if (!PlayerData.HasKey("FirstLevelHintDisplayed")) {
			ToggleButtonInteractibility(false);
			_firstLevelUnlockedHint.SetActive(true);
			PlayerData.SaveInt("FirstLevelHintDisplayed", 1);
		}
	}

	public void ToggleButtonInteractibility(bool active) {
		foreach (var button in AllButtons) {
			// The return button is skipped, so it keeps its current state while everything else is
			// toggled.
			if (button != _selectedLevelOnReturn) {
				button.Toggle(active);
			}
		}

		foreach (var button in _pageSelectButtons) {
			button.interactable = active;
		}

		_scrollSnap.GetComponent<ScrollRect>().horizontal = active;
		_backButton.interactable = active;
	}

	public THWorldMapButton GetLatestAvailableLevelButton() {
		// Takes the last button in hierarchy order that is interactable and is either not a gate
		// or unlocked; Last throws if none matches.
		return GetComponentsInChildren<THWorldMapButton>(true)
			.Last(button => (!(button is THWorldMapGateButton) && button.IsInteractable) ||
			(button.IsUnlocked && button.IsInteractable));
	}

	public Button[] PageSelectButtons => _pageSelectButtons;

	public THWorldMapPage[] WorldMapPages => _worldMapPages;

	public THWorldMapButton[] AllButtons { get; private set; }

	private void OnEnable() {
		using (GameEventSystem.Context(this)) {
			EventHolder events = GameEventSystem.Events;
			events.newLevelUnlocked.AddListener(OnNewLevelUnlocked);
			events.thUnlockPlayed.AddListener(OnUnlockFinished);
		}
	}

	private void OnUnlockFinished(THMapButtonBase unlockedLevel) {
		// Only artifact buttons whose artifact still needs a puzzle are clicked, after the
		// configured delay.
		if (unlockedLevel is THWorldMapArtifactButton worldMapArtifactButton && ArtifactPuzzle.Instance.NeedPuzzle(worldMapArtifactButton.Artifact)) {
			this.DelayExec(_afterUnlockOpenArtifactDelay, () => worldMapArtifactButton.OnButtonClicked(), false, false);
		}
	}

	private void OnNewLevelUnlocked(THMapButtonBase unlockedLevel) {
		if (!(unlockedLevel is THWorldMapButton worldMapButton)) return;
		
		// Only plain level buttons set this flag; Start reads it to prefer the latest available
		// level over the last selected one.
		_newDigsiteUnlocked = !(unlockedLevel is THWorldMapArtifactButton) && !(unlockedLevel is THWorldMapGateButton);
		
		SelectLevelAndPage(worldMapButton);
	}

	private void SelectLevelAndPage(THWorldMapButton worldMapButton) {
		worldMapButton.Select();
		_selectedLevelOnReturn = worldMapButton;
		_activeWorldMapPage = GetPageIndexForButton(worldMapButton);
		SwitchToPage(_activeWorldMapPage);
	}

	protected override void Awake() {
		base.Awake();
		_backButton.onClick.AddListener(() => {
			// Input is ignored while popups block it; otherwise the map snaps back to the active
			// page before the tent screen shows.
			if (PopupBaseWindow.BlockInput) {
				return;
			}

			SwitchToPage(_activeWorldMapPage);
			TentScreen.Instance.Show();
		});
		
		AllButtons = GetComponentsInChildren<THWorldMapButton>(true);
		_firstLevelUnlockedHint.SetActive(false);
		
		_scrollSnap.OnSelectionPageChangedEvent.AddListener(UpdateHeaderButtons);
	}
	
	private int GetPageIndexForButton(THMapButtonBase levelButton) {
		// The page number is the first run of digits in the grandparent's name, counted from 1. A
		// grandparent named "Page 3" gives 2, and a name with no digits gives -1, which
		// SwitchToPage clamps to 0.
		Capture findResult = Regex.Match(levelButton.transform.parent.parent.name, @"\d+");
		int result;
		bool hasSucceeded = int.TryParse(findResult.Value, out result);
		result--;
		if (!hasSucceeded) {
			result = -1;
		}
		return result;
	}
	
	private void Start() {
		for (var pageIndex = 0; pageIndex < WorldMapPages.Length; pageIndex++) {
			WorldMapPages[pageIndex].FadeOutInstant();
			// Each iteration gets its own copy, because the lambda would otherwise capture the
			// shared loop variable and every button would get the final index.
			var newPageIndex = pageIndex;
			PageSelectButtons[pageIndex].onClick.AddListener(() => {
				SwitchToPage(newPageIndex); 
			});
		}
		
		for (int zPos = 0; zPos < AllButtons.Length; zPos++) {
			// A button's Index equals its position in AllButtons.
			AllButtons[zPos].Index = zPos;
		}

		// After a gate unlock, the flag is cleared and the current _selectedLevelOnReturn is kept.
		if (!GateUnlocked) {
			if (THWorldMapButton.LastSelectedWorldMapButton >= 0 && !_newDigsiteUnlocked) {
				_selectedLevelOnReturn = AllButtons[THWorldMapButton.LastSelectedWorldMapButton];
			}
			else {
				_selectedLevelOnReturn = GetLatestAvailableLevelButton();
			}
		}
		else {
			GateUnlocked = false;
		}
		SelectLevelAndPage(_selectedLevelOnReturn);

		_newDigsiteUnlocked = false;
		
		GameEventSystem.Events.worldMapLoaded.Invoke();
	}

	public void SwitchToPage(int newPageIndex) {
		// Out-of-range indices are clamped, so -1 opens the first page.
		newPageIndex = Mathf.Clamp(newPageIndex, 0, WorldMapPages.Length - 1);
		_scrollSnap.GoToScreen(newPageIndex);
	}

	public void PageDone(THMapButtonBase nextButton) {
		//we need to adjust the transition speed so we don't show the background update from far away
		var initialSpeed = _scrollSnap.transitionSpeed;
		_scrollSnap.transitionSpeed = _onPageDoneSwapSpeed;
		
		// The spline at the active page index fills first, and newLevelUnlocked is raised with the
		// next button only when it is done.
		StartCoroutine(_mapSplines[_activeWorldMapPage].FillUntilLast(() => {
			GameEventSystem.Events.newLevelUnlocked.Invoke(nextButton);
		}));

		_scrollSnap.NextScreen();
		// The original speed is restored after two seconds.
		this.DelayExec(2f, () => {
			_scrollSnap.transitionSpeed = initialSpeed;
		}, false, false);
	}

	private void UpdateHeaderButtons(int currentPage) {
		for (int i = 0; i < this.PageSelectButtons.Length; i++) {
			// Each header animator gets InFocus true only for the current page.
			PageSelectButtons[i].GetComponent<Animator>().SetBool("InFocus", i == currentPage);
		}
	}

	private THWorldMapArtifactButton TryGetLastUsedArtifactButton() {
		THWorldMapArtifactButton result = null;
		
		if (ArtifactMapManager.LastSelectedArtifact == null) { return (null); }
		
		// The matching artifact button is looked up only when the return button is an artifact
		// button; otherwise the artifact map is hidden and null is returned.
		if (_selectedLevelOnReturn is THWorldMapArtifactButton) {
			result = AllButtons.FirstOrDefault(button => {
				THWorldMapArtifactButton artifactButton = button as THWorldMapArtifactButton;
				return  artifactButton != null && artifactButton.Artifact == ArtifactMapManager.LastSelectedArtifact;
			}) as THWorldMapArtifactButton;
		} else {
			ArtifactMapManager.Instance.Hide();
		}

		return result;
	}
}
