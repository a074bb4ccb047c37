using ELRENOR;
using Sirenix.OdinInspector;
using UnityEngine;

[RequireComponent(typeof(Canvas))]
[ExecuteInEditMode]
public class MainMenuManager : Singleton<MainMenuManager>
{
    [SerializeField, Required]
    private LightSettingAsset _lighting;

    [SerializeField, Required]
    private LightSettingAsset _areaLampLighting;

    [SerializeField, Required]
    private Canvas _popupCanvas;

    [SerializeField, Required]
    private Camera _uiCamera;

    public static bool IsPlayingCutscene;

    private IMainMenuPage[] _allPages;
    private Canvas _canvas;
    private BlurTransitionHandler _blurTransitionHandler;

    protected override void Awake()
    {
        base.Awake();
        _allPages = GetComponentsInChildren<IMainMenuPage>();
        _canvas = GetComponent<Canvas>();
    }

    private void Start()
    {
        // Lighting is applied for time 0 without animation, so the menu opens in its starting
        // light state.
        LightingSettings.ApplyLightSetting(_lighting.EvaluateForTime(0));
        LightingSettings.ApplyAreaLightValues(_areaLampLighting.EvaluateForTime(0));

        // Reading the instance forces the GameParameters asset to load; the bool itself is unused.
        bool checkForSupport = ScriptableObjectSingleton<GameParameters>.Instance;

        // ld root is automatically rotated every level. we just want it to be 0!
        UnityEngine.Transform ldRoot = GameObject.Find("_____LD")?.transform;
        if (ldRoot != null)
        {
            ldRoot.position = UnityEngine.Vector3.zero;
        }
        ldRoot = GameObject.Find("_____ENVIRONMENT_____")?.transform;
        if (ldRoot != null)
        {
            ldRoot.position = UnityEngine.Vector3.zero;
        }
        ldRoot = GameObject.Find("_____CINE_NAV")?.transform;
        if (ldRoot != null)
        {
            ldRoot.position = UnityEngine.Vector3.zero;
        }
    }

    private void Update()
    {
        // With no popups open, the menu canvas shows unless a cutscene is playing, and any
        // leftover blur handler is removed.
        if (PopupManager.stack.Count == 0)
        {
            _canvas.enabled = !IsPlayingCutscene;
            // Destroy is only called in play mode because this script also runs in the editor.
            if (Application.isPlaying && _blurTransitionHandler != null)
            {
                // clean up, or we might screw up the next blur effect.
                Destroy(_blurTransitionHandler);
            }
        }
    }

    public T PopWindow<T>(T prefabPopup, bool strictTypeReuse = false, Canvas wantedCanvas = null) where T : MonoBehaviour
    {
        // HACK: we need to take care of the camera blur in general and cover it. See "BlurTransitionHandler" note for more information.
        _blurTransitionHandler = gameObject.AddComponent<BlurTransitionHandler>();
        _blurTransitionHandler.DoBlur(_uiCamera, onlyFirstCamera: false, doZoomIn: false, onBlurStarted: () =>
        {
            // make canvas disappear for blur effect
            _canvas.enabled = false;
        });
        // yeah, we use default camera parameeters for now.
        return PopupManager.PopWindow(prefabPopup, strictTypeReuse: false, _popupCanvas);
    }

    public void HideOthers(IMainMenuPage except)
    {
        // Every page except the given one is hidden; passing null hides all of them.
        foreach (var page in _allPages)
        {
            if (page != except)
            {
                page.Hide();
            }
        }
    }
}
