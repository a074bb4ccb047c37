/*
 * Base for a button that opens a popup of type T from a scene path, going through the loading
 * screen first. A press disables the button and requests the loading screen. Only when
 * loadingScreenOpened fires is the popup opened and that one-shot listener removed. The button
 * becomes clickable again when a closed popup is T or derives from it. Awake registers the close
 * listener and the subclass events in one registration context, then decides whether the whole
 * object starts active.
 */
using ELRENOR;
using static ELRENOR.GameEventSystem;
using Tips;
using UnityEngine;
using UnityEngine.UI;

public abstract class PopupWindowButton<T> : ELRENORMono where T : PopupBaseWindow {
    [SerializeField] protected Button myButton;

    [SerializeField] protected ScenePath popupScenePath;

    [SerializeField] private HighlightButtonTip highlightTip;

    [SerializeField] private LevelBalancing forceVisibleWhenHasResult;

    protected abstract void AwakeRegisterEvents(EventHolder events);
    protected abstract void Refresh();
    protected virtual void OnEnable() {
        myButton.onClick.AddListener(OnPressed);
    }

    protected virtual void OnPressed() {
        // This blocks repeat presses until a matching popup reports that it has closed.
        myButton.interactable = false;

        Events.loadingScreenOpened.AddListener(OnLoadingScreenOpened, this);
        Events.requestOpenLoadingScreen.Invoke();
    }

    private void OnLoadingScreenOpened() {
        PopupManager.PopWindowFromScenePath<T>(popupScenePath);

        Events.loadingScreenOpened.RemoveListener(OnLoadingScreenOpened);
    }

    protected virtual void OnDisable() {
        myButton.onClick.RemoveAllListeners();
    }

    private void Closed(PopupBaseWindow popupBaseWindow) {
        if (popupBaseWindow.GetType().DerivesFrom(typeof(T))) {
            myButton.interactable =  true;
        }
    }

    private void OnDestroy() {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    private void Awake() {
        using (var registerCtx = GameEventSystem.Context(this)) {
            EventHolder events = registerCtx;
            events.onClosedPopup.AddListener(Closed);

            AwakeRegisterEvents(events);
        }

        if (highlightTip) {
            highlightTip.SetHighlightTarget(myButton.gameObject);
        }

        var disableBecauseHighlighted = highlightTip && !highlightTip.Triggered;

        var enableBecauseHasLastResult = forceVisibleWhenHasResult &&
                                         ScoreSystem.GetLevelResult(forceVisibleWhenHasResult) != null;

        // The object is hidden only while a highlight tip exists and has not triggered. It stays
        // visible anyway when forceVisibleWhenHasResult is set and that level already has a
        // result.
        gameObject.SetActive(!disableBecauseHighlighted || enableBecauseHasLastResult);
    }
}
