/*
 * Picks the first menu screen on Start. If HasShown is set, it opens the world map. On the first
 * boot with the tent tutorial key saved, it shows this page and the main menu popup. Otherwise it
 * shows the tent screen and starts the tutorial coroutine. Pause clicks go to PauseMenu, and all
 * event listeners are removed on destroy.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using SylaZo.Scripts.Gameplay;
using SylaZo.Scripts.UI;
using Debug = UnityEngine.Debug;

public class TitleScreen : MainMenuPage<TitleScreen>, IMainMenuPage {
    public static bool HasShown {
        get => _hasShown;
        set => _hasShown = value; 
    }

    private static bool _hasBootedBefore = false;

    private static bool _hasShown = false;

    protected override void Awake() {
        base.Awake();
        using (var context = GameEventSystem.Context(this)) {
            ((EventHolder)context).pauseClicked.AddListener(OnPauseClicked);
        }
    }

    private void OnPauseClicked() {
        PauseMenu.OnPauseClicked();
    }

    private void OnDestroy() {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    public void Start() {
        if (_hasShown) {
            Singleton<WorldMapScreen>.Instance.Show();
        } else {
            // Example: a later Start with HasShown still false takes the tent path, even if the
            // tutorial key exists.
            if ( (PlayerData.HasKey("TentTutorialPlayed")) && !_hasBootedBefore) {
                Show();
                PopupManager.PopWindow<MainMenuWindow>(PopupManager.popupList.mainMenuWindow);
            } else {
                Singleton<TentScreen>.Instance.Show();

                TentTutorialManager.Instance.StartCoroutine(TentTutorialManager.Instance.StartTutorial());
            }
        }

        // Because the flag is static, it keeps its value when this page is created again in the
        // same session.
        if (!_hasBootedBefore) {
            _hasBootedBefore = true;
        }
    }
}
