/*
 * The tent menu page, with buttons leading to the map, museum and achievements screens. The
 * settings button serves as the back button. Show turns on the highlights for new artifacts, new
 * optionals and new achievements when their player-data ints equal 1, but only once the museum
 * tutorial has played. Until then it hides the museum and achievements buttons and starts that
 * tutorial. ShowTutorialMap and ShowTutorialMuseum show a hint and leave one button clickable
 * until it is pressed.
 */
using System;
using PellaNo;
using ELRENOR;
using Sirenix.OdinInspector;
using MiveRix;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using SylaZo.Scripts.Gameplay;
using SylaZo.Scripts.UI;
using Random = System.Random;

public class TentScreen : MainMenuPage<TentScreen>, IMainMenuPage {
    [SerializeField, Required]
    private Button _mapScreenButton;

    [SerializeField, Required]
    private Button _museumButton;

    [SerializeField, Required]
    private Button _achievementsButton;

    [SerializeField, Required]
    private Button _settingsButton;

    [SerializeField, Required]
    private GameObject _newObjectFoundHighlight;

    [SerializeField, Required]
    private GameObject _newAchievementHighlight;

    [BoxGroup("Tutorial Stuff"), SerializeField]
    private GameObject _hintMap;

    [BoxGroup("Tutorial Stuff"), SerializeField]
    private GameObject _hintMuseum;

    protected override Button BackButton => _settingsButton;
    
    public override void Show() {
        base.Show();
        // Missing keys load as 0, so nothing is highlighted until a flag is set to 1.
        _newObjectFoundHighlight.SetActive(
            TentTutorialManager.Instance.TentMuseumTutorialPlayed &&
            (PlayerData.LoadInt("NewArtifactFound", 0) == 1 ||
             PlayerData.LoadInt("NewOptionalFound", 0) == 1));
        _newAchievementHighlight.SetActive(TentTutorialManager.Instance.TentMuseumTutorialPlayed &&
                                           PlayerData.LoadInt("NewAchievement", 0) == 1);

        if (!TentTutorialManager.Instance.TentMuseumTutorialPlayed) {
            _achievementsButton.gameObject.SetActive(false);
            _museumButton.gameObject.SetActive(false);
            _achievementsButton.interactable = false;
            _museumButton.interactable = false;
            // This runs on every Show until the tutorial manager reports the museum tutorial as
            // played.
            TentTutorialManager.Instance.PlayTentMuseumTutorial();
        }
    }

    protected override void Awake() {
        base.Awake();

        _mapScreenButton.onClick.AddListener(() => ELRENOR.Singleton<WorldMapScreen>.Instance.Show());
        _museumButton.onClick.AddListener(() => ELRENOR.Singleton<MuseumMainScreen>.Instance.Show());
        _achievementsButton.onClick.AddListener(() => ELRENOR.Singleton<AchievementsScreen>.Instance.Show());
    }

    public void ShowTutorialMap() {
        // Setting this makes the next TitleScreen.Start go straight to the world map.
        TitleScreen.HasShown = true;
        ShowTutorial(_hintMap, _mapScreenButton);
    }

    public void ShowTutorialMuseum() {
        ShowTutorial(_hintMuseum, _museumButton);
    }

    /// <summary>
    /// Shows the hint and makes only the highlighted button clickable. A click then restores the
    /// other buttons. The listener removes itself after its first click, so it runs only once.
    /// </summary>
    private void ShowTutorial(GameObject hint, Button button) {
        hint.gameObject.SetActive(true);
        // The handler starts as null so the lambda can refer to itself when removing it.
        UnityAction handler = null;
        handler = () => {
            button.onClick.RemoveListener(handler);
            hint.gameObject.SetActive(false);
            // After the click, settings and map become interactable. Museum and achievements are
            // enabled, and achievements shown, only for the museum hint. Example: after the map
            // hint both stay disabled and achievements stays hidden.
            _museumButton.interactable = _museumButton == button;
            _achievementsButton.interactable = _museumButton == button;
            _achievementsButton.gameObject.SetActive(_museumButton == button);
            _settingsButton.interactable = true;
            _mapScreenButton.interactable = true;
        };
        button.onClick.AddListener(handler);

        // The button is activated here because Show may have hidden it.
        button.gameObject.SetActive(true);
        _museumButton.interactable = _museumButton == button;
        _achievementsButton.interactable = _achievementsButton == button;
        _settingsButton.interactable = _settingsButton == button;
        _mapScreenButton.interactable = _mapScreenButton == button;
    }
}
