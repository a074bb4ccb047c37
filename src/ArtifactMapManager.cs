/*
 * Shows a 3D artifact that the player spins to pick levels, with a 2D map of level buttons laid
 * over it, and switches to a puzzle screen first when the artifact still needs assembling.
 * ShowArtifactMap is the entry point: it clears old maps, stores the camera position and then
 * either opens the puzzle or calls SpawnArtifact. SpawnArtifact swaps in the artifact's mesh,
 * instantiates its map and turns to the current button through FocusOnButton. FocusOnButton raises
 * PopupBaseWindow.BlockInput until its callback clears it. Hide and BackToWorldMap tear the view
 * down and return to the world map.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using ELRENOR;
using Sirenix.OdinInspector;
using MiveRix;
using SylaZo.Scripts;
using SylaZo.Scripts.UI.PastRankUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// ReSharper disable InconsistentNaming

/// <summary>
/// Controlls a displayed Artifact Map and its addorned progress buttons. The ArtifactMap itself misses a lot of functionality because this controller
/// is able to handle multiple artifact maps.<br/><br/>
/// The manaber also handles the switch in/out of the puzzle minigame which is a seperate screen on top of this.
/// </summary>
public class ArtifactMapManager : MiveRix.Singleton<ArtifactMapManager>, IEditorSingleton
{
    [SerializeField]
    [Required]
    private ScrollRect _scrollRect;
    [SerializeField]
    private ArtifactMap _artifact;
    [SerializeField]
    private RectTransform _artifactMapTransform;
    [SerializeField]
    private Transform _artifactTransform;
    [SerializeField]
    private THArtifactMapButton _levelButton;
    [SerializeField]
    private THArtifactMapButton _cutsceneButton;
    [SerializeField]
    [Required]
    private Button _backToMapButton;
    [SerializeField]
    private CanvasGroup _puzzleCanvasGroup;
    /// <summary>
    /// Multiplier on horizontal scroll speed in Update; larger values spin the artifact faster for
    /// the same drag.
    /// </summary>
    [SerializeField]
    private float _artifactTurnSpeed = 10;
    [SerializeField]
    [Required]
    private Camera _camera;
    
    /// <summary>
    /// When set, opening a map leaves the world map screen visible instead of hiding it.
    /// </summary>
    [SerializeField]
    private bool _isCutsceneWorldmap;
    /// <summary>
    /// Captured in ShowArtifactMap before the puzzle path moves the camera, so
    /// MoveCameraToOriginalPosition can return to it.
    /// </summary>
    private Vector3 _originalCameraLocalPosition;
    private THWorldMapArtifactButton _lastClickedWorldmapButtonButton;
    private MeshFilter _wholeArtifactMesh;
    private MeshRenderer _wholeArtifactMeshRenderer;
    /// <summary>
    /// Static so it outlives this object; set on open unless it is a tutorial artifact before the
    /// intro is done, and cleared in Hide.
    /// </summary>
    public static ArtifactSetup LastSelectedArtifact;

    public ArtifactMap CurrentArtifactMap => _artifact;
    public THArtifactMapButton CutsceneButton => _cutsceneButton;
    public THArtifactMapButton LevelButton => _levelButton;
    public List<LevelBalancing> Levels { get; private set; }
    public THWorldMapArtifactButton LastClickedWorldmapButtonButton => _lastClickedWorldmapButtonButton;

    protected override void Awake()
    {
        base.Awake();
        // Any map already placed under this object is removed, so only maps spawned at runtime are
        // shown.
        foreach (var map in GetComponentsInChildren<ArtifactMap>())
        {
            Destroy(map.gameObject);
        }

        _camera.enabled = true;
        _artifactTransform.gameObject.SetActive(false);

        _wholeArtifactMesh = _artifactTransform.GetComponent<MeshFilter>();
        _wholeArtifactMeshRenderer = _artifactTransform.GetComponent<MeshRenderer>();
        _backToMapButton.onClick.AddListener(BackToWorldMap);
        // The scroll rect stays off until an artifact is set up, which also keeps Update from
        // turning the artifact.
        _scrollRect.enabled = false;
    }

    private void Start()
    {
        // Hidden right after startup; ShowArtifactMap is what activates it again.
        gameObject.SetActive(false);
    }

    private void Update()
    {
        // rotating the artifact while being able to rotate the camera will be hard to do. Yet every time the map is opened the camera view can be "reset" thus rotating the 
        // artifact is not too tough.
        
        if (_artifactTransform != null && _scrollRect.enabled)
        {
            // Scroll velocity is divided by screen width so the turn rate does not depend on
            // resolution. Example: velocity.x 1920 on a 1920 wide screen, speed 10 and a 0.016 s
            // frame add 0.16 degrees of yaw.
            _artifactTransform.eulerAngles += Vector3.up * (_scrollRect.velocity.x / Screen.width) * _artifactTurnSpeed * Time.deltaTime;
        }
    }

    public void ShowArtifactMap(ArtifactSetup artifactSetup, List<LevelBalancing> levels, THWorldMapArtifactButton clickedButton)
    {
        _lastClickedWorldmapButtonButton = clickedButton;
        Levels = levels;
        foreach (var map in GetComponentsInChildren<ArtifactMap>())
        {
            Destroy(map.gameObject);
        }

        // Tutorial artifacts are only remembered once the intro is completed.
        if (!artifactSetup.IsTutorialArtifact || IntroFlowManager.Instance.IntroCompleted())
        {
            LastSelectedArtifact = artifactSetup;
        }

        if (!_isCutsceneWorldmap)
        {
            ELRENOR.Singleton<WorldMapScreen>.Instance.Hide();
        }

        gameObject.SetActive(true);

        // Stored before the puzzle branch shifts the camera to X 0.
        _originalCameraLocalPosition = _camera.transform.localPosition;

        // On the puzzle path the artifact is not spawned here; only the puzzle screen is prepared
        // and shown.
        if (ArtifactPuzzle.Instance.NeedPuzzle(artifactSetup))
        {
            ArtifactPuzzle.Instance.Setup(artifactSetup);
            ConcubineRankUI.Instance.gameObject.SetActive(false);
            _camera.transform.localPosition = _originalCameraLocalPosition.WithX(0);
            _puzzleCanvasGroup.gameObject.SetActive(true);
        }
        else
        {
            SpawnArtifact(artifactSetup, 0, initiallyShow: true);
        }
    }

    public void SpawnArtifact(ArtifactSetup artifact, float artifactRotation = 0, bool initiallyShow = true)
    {
        // Deactivated during setup; UpdateMesh reactivates it with the new mesh and material.
        _artifactTransform.gameObject.SetActive(false);
        _puzzleCanvasGroup.gameObject.SetActive(false);
        UpdateMesh(artifact.PieceMaterial, artifact.WholeMesh);
        // The field now points at this new instance, which is the one Hide destroys.
        _artifact = Instantiate(artifact.ArtifactMap).GetComponent<ArtifactMap>();
        _artifact.transform.SetParent(_artifactMapTransform);
        _artifact.transform.localPosition = Vector3.zero;
        _artifact.transform.localScale = Vector3.one;
        if (!initiallyShow)
        {
            _artifact.HideSplines();
        }

        _artifact.GetComponent<RectTransform>().SetPosition(Vector2.one * 0.5f, CoordinateSystem.IgnoreAnchorsAndPivotNormalized);

        // For a tutorial artifact before the intro ends the method stops here. The map is not set
        // up, the scroll rect stays off and no focus happens.
        if (artifact.IsTutorialArtifact && !IntroFlowManager.Instance.IntroCompleted())
        {
            return;
        }

        // A positive rotation starts the artifact at that yaw and spins it one extra full turn
        // relative to it, linearly, over AfterPuzzleRotationDuration. The map is set up only after
        // the same delay, so the buttons appear once the spin ends.
        if (artifactRotation > 0)
        {
            _artifactTransform.rotation = Quaternion.Euler(0, artifactRotation, 0);
            _artifactTransform.DORotate(new Vector3(0, 360f, 0), GameParameters.Instance.AfterPuzzleRotationDuration, RotateMode.FastBeyond360)
                .SetRelative()
                .SetEase(AnimationCurve.Linear(0, 0, 1, 1));
            // wait for first rotation to finish ...
            this.DelayExec(GameParameters.Instance.AfterPuzzleRotationDuration, () =>
            {
                _scrollRect.enabled = true;
                _artifact.Setup(Levels, initiallyShow);
                FocusOnButton(_artifact.ArtifactMapButtons[_artifact.CurrentArtifactButtonIndex], false, GameParameters.Instance.AfterPuzzleRotationEasing,
                    () =>
                    {
                        PopupBaseWindow.BlockInput = false;
                    });
            });
        }
        else
        {
            // Without a start rotation the artifact resets and snaps straight to the current
            // button; the callback reopens the input that FocusOnButton blocked.
            _artifactTransform.rotation = Quaternion.identity;

            _scrollRect.enabled = true;
            _artifact.Setup(Levels, initiallyShow: true);
            FocusOnButton(_artifact.ArtifactMapButtons[_artifact.CurrentArtifactButtonIndex], true, GameParameters.Instance.ArtifactMapRotationCurve, () =>
            {
                PopupBaseWindow.BlockInput = false;
            });
        }
    }


    /// <summary>
    /// Moves the camera back to the local position it had when the map was opened.
    /// </summary>
    public void MoveCameraToOriginalPosition(float turnSpeed)
    {
        _camera.transform.DOLocalMove(_originalCameraLocalPosition, turnSpeed);
    }

    /// <summary>
    /// Rotates the artifact and therefore focuses on a level. The level scene can be accessed after focusing by clicking on the selected button.
    /// </summary>
    public void FocusOnButton(THArtifactMapButton selectedButton, bool snap, AnimationCurve easingCurve, System.Action onRotationDone, float rotationDuration = -1)
    {
        // Input stays blocked from here until onRotationDone runs, so callers unblock it in that
        // callback.
        var euler = selectedButton.GetFocusEulerAngles();
        PopupBaseWindow.BlockInput = true;
        // Exact vector comparison; when already at the target, the callback runs at once without
        // the AfterRotationDelay.
        if (_artifactTransform.rotation.eulerAngles.Equals(euler))
        {
            onRotationDone?.Invoke();
            return;
        }
        // Duration is 0 when snapping, otherwise rotationDuration if it is above -1, otherwise
        // RotationDuration. With the default of -1 the game parameter is used, and passing 0 also
        // gives an instant turn.
        _artifactTransform.DORotate(euler, snap ? 0 : rotationDuration > -1 ? rotationDuration : GameParameters.Instance.RotationDuration, RotateMode.Fast)
            .SetEase(easingCurve)
            .OnComplete(() =>
            {
                this.DelayExec(GameParameters.Instance.AfterRotationDelay, () =>
                {
                    onRotationDone?.Invoke();
                });
            });
    }

    public void Hide()
    {
        // Nothing to tear down when no map was spawned.
        if (_artifact == null)
        {
            return;
        }
        LastSelectedArtifact = null;
        _artifactTransform.gameObject.SetActive(false);
        Destroy(_artifact.gameObject);
        gameObject.SetActive(false);
        if (_lastClickedWorldmapButtonButton != null)
        {
            // Returns UI selection to the world map button that opened this map, then forgets that
            // button.
            EventSystem.current.SetSelectedGameObject(_lastClickedWorldmapButtonButton.gameObject);
            _lastClickedWorldmapButtonButton = null;
        }
    }

    public THMapButtonBase GetLastAvailableButton()
    {
        // LINQ Last throws when no button is interactable, so at least one must be.
        return _artifact.GetComponentsInChildren<THArtifactMapButton>().Last(button => button.IsInteractable);
    }

    public THArtifactMapButton GetButtonForBalancing(LevelBalancing balancing)
    {
        // Returns one of the two shared buttons configured on this object, chosen by the cutscene
        // flag.
        if (!balancing.IsCutscene)
        {
            return LevelButton;
        }
        return CutsceneButton;
    }
    
    private void UpdateMesh(Material artifactMaterial, Mesh artifactMesh)
    {
        _artifactTransform.gameObject.SetActive(true);
        _wholeArtifactMesh.mesh = artifactMesh;
        _wholeArtifactMeshRenderer.material = artifactMaterial;
    }

    private void BackToWorldMap()
    {
        // Ignores the back button while a rotation or another transition holds input.
        if (PopupBaseWindow.BlockInput)
        {
            return;
        }

        PopupBaseWindow.BlockInput = true;
        // Input is blocked for 0.35 s before this view hides and the world map shows, so repeated
        // clicks in that time do nothing.
        this.DelayExec(0.35f, () =>
        {
            PopupBaseWindow.BlockInput = false;
            MiveRix.Singleton<ArtifactMapManager>.Instance.Hide();
            ELRENOR.Singleton<WorldMapScreen>.Instance.Show();
        });
    }
}
