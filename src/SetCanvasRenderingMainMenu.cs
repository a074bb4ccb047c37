/*
 * Switches its canvas to screen-space overlay when no LevelScheduler exists and to camera space
 * inside a level, checking once at Start and again whenever the loading screen is asked to close.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

public class SetCanvasRenderingMainMenu : MonoBehaviour {

    private Canvas _canvas;

    void Awake() {
        _canvas = GetComponent<Canvas>();
        EventHolder _events = GameEventSystem.Events;
        _events.requestCloseLoadingScreen.AddListener(OnCloseLoadingScreen, this);
    }

    void Start() {
        OnCloseLoadingScreen();
    }

    private void OnCloseLoadingScreen() {
        if(Singleton<LevelScheduler>.Instance == null) {
            _canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        }
        else {
            _canvas.renderMode = RenderMode.ScreenSpaceCamera;
        }
    }
}
