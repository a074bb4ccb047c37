/*
 * Base for pre-level popups on the world map. InitWithBalancing fills the name, the score bar and
 * the found-mouse marker, and the play button runs StartLevel after any required ad. The
 * leavingWorldMap flag mutes the close sound when closing leads into a level, and closing restores
 * focus to the last selected map button.
 */
using ELRENOR;
using TMPro;
using UI.ResultScreen;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using SylaZo.Scripts.UI;
using SylaZo.Scripts.UI.MapSplines;

/// <summary>
/// Common abstraction for all popups that display before a world map level.
/// </summary>
public class WorldMapBaseLevelPopup : PopupBaseWindow {
    
    [SerializeField] private GameObject _foundMouse;

    [SerializeField] private TextMeshProUGUI _levelName;
    [SerializeField] protected AbstractScoreBarTH _scoreBar;
    [UnityEngine.Serialization.FormerlySerializedAs("_optionalHolder")]
    [SerializeField] private GameObject objectiveHolder;
    [SerializeField] private GameObject _mouseHolder;
    
    [SerializeField] private Button _playButton;

    protected LevelBalancing _balancing;

    private bool leavingWorldMap;

    protected override void Awake() {
        base.Awake();

        _playButton.onClick.AddListener(OnContinueButtonPressed);
    }

    public virtual void InitWithBalancing(LevelBalancing balancing, ScoreSystem.LevelResult result) {
        leavingWorldMap = false;
        _balancing = balancing;
        _scoreBar.InitWithBalancing(_balancing, true);

        // The marker shows only for a saved result with the mouse found; a null result hides it.
        _foundMouse.SetActive(result != null && result.mouseFound);

        _scoreBar.InitWithBalancing(_balancing, true);
        _levelName.text = Localization.Localize(balancing.displayName);

        // The tutorial level hides the objective and mouse sections.
        if (balancing == GameParameters.Instance.TutorialLevel) {
            objectiveHolder.SetActive(false);
            _mouseHolder.SetActive(false);
        }
    }

    protected virtual void OnContinueButtonPressed() {
        // Without a balancing from InitWithBalancing, the press does nothing.
        if (_balancing != null) {
            MiveRix.SingletonAutoInstance<BeforeLevelAdManager>.Instance
            .ExecuteAfterAdIfRequired(_balancing, StartLevel);
        }
    }

    public override void OnClosed() {
        base.OnClosed();

        // A negative index means no map button was selected, so focus is left as it is.
        if (THWorldMapButton.LastSelectedWorldMapButton >= 0) {
            EventSystem.current.SetSelectedGameObject(WorldMapScreen.Instance.AllButtons[THWorldMapButton.LastSelectedWorldMapButton].gameObject);
        }
    }

    protected override void PlayOnClosedSFX()
    {
        if (!leavingWorldMap)
        {
            base.PlayOnClosedSFX();
        }
    }

    protected void StartLevel() {
        // This is set before Close so PlayOnClosedSFX sees it and skips the closing sound.
        leavingWorldMap = true;
        LevelsManifest.StartLevel(_balancing);
        Close();
    }
}
