/*
 * Acts as a numbered level button on an artifact map. It shows earned stars as stamp markers, an
 * objective highlight and locked or unlocked art, and stores the yaw that turns the artifact to
 * face it. A click asks ArtifactMapManager to rotate there, then either starts a cutscene level or
 * deselects its siblings and opens the past level popup. When an artifact puzzle completes, its
 * graphics fade in from transparent.
 */
using System.Collections.Generic;
using DG.Tweening;
using ELRENOR;
using Sirenix.OdinInspector;
using MiveRix;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace
// ReSharper disable once InconsistentNaming
public class THArtifactMapButton : THWorldMapButton
{
    [ShowInInspector, ReadOnly]
    private LevelBalancing LevelBalancing { get; set; }

    /// <summary>
    /// Static and -1 until any button is clicked; after that it holds the index of the last clicked
    /// button.
    /// </summary>
    public static int LastSelectedArtifactButtonIndex { get; private set; } = -1;
    
    [SerializeField]
    private ParticleSystem _onClickParticle;
    [SerializeField]
    private GameObject[] _stampMarkers;
    [SerializeField]
    private GameObject _selectedHighlite;
    [SerializeField]
    private GameObject _objectiveDoneHighlite;
    [SerializeField]
    private TextMeshProUGUI _numberText;

    [SerializeField]
    private GameObject _lockedGraphics;
    [SerializeField]
    private GameObject _unlockedGraphics;

    public override void Unlock()
    {
        base.Unlock();
        _lockedGraphics.SetActive(false);
        _unlockedGraphics.SetActive(true);
    }

    public override bool IsCompleted
    {
        get
        {
            // No stored result means not completed. A cutscene counts as completed once any result
            // exists, while other levels need at least one star.
            var levelResult = ScoreSystem.GetLevelResult(LevelBalancing);
            if (levelResult == null)
            {
                return false;
            }
            if (LevelBalancing.IsCutscene)
            {
                return true;
            }
            return levelResult.starsReached > 0;
        }
    }

    protected override string UniqueButtonString => LevelBalancing.name;

    private ParticleSystem _onClickParticleInstance;
    private Vector3 _rotationFocusVector;
    private readonly List<Graphic> _allGraphics = new List<Graphic>();
    
    protected override void Awake()
    {
        base.Awake();
        if (_onClickParticle != null)
        {
            _onClickParticleInstance = Instantiate(_onClickParticle, transform.position, transform.rotation, transform);
            _onClickParticleInstance.Stop();
        }
        // Collected once, with inactive children included, for the fade in OnPuzzleDone.
        _allGraphics.AddRange(GetComponentsInChildren<Graphic>(true));   
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        using (GameEventSystem.Context(this))
        {
            // Removing first keeps a single subscription when the object is enabled again.
            GameEventSystem.Events.artifactPuzzleComplete.RemoveListener(OnPuzzleDone);
            GameEventSystem.Events.artifactPuzzleComplete.AddListener(OnPuzzleDone);
        }
    }

    // Removed only at destroy: the handler also shows buttons that were deactivated.
    private void OnDestroy()
    {
        GameEventSystem.Events.artifactPuzzleComplete.RemoveListener(OnPuzzleDone);
    }

    private void OnPuzzleDone(ArtifactSetup artifactSetup)
    {
        foreach (Graphic graphic in _allGraphics)
        {
            // Each graphic is set transparent and tweened back to its own color; white (1,1,1,1)
            // starts at alpha 0 and fades to alpha 1.
            Color col = graphic.color;
            graphic.color = col.WithA(0);
            graphic.DOColor(col, GameParameters.Instance.AfterPuzzleMapFadeInDuration).SetEase(GameParameters.Instance.AfterPuzzleMapFadeEasing);
        }
        gameObject.SetActive(true); // no DOTween animations on inactive objects!
    }

    protected override void Start()
    {
        // Set before base.Start so that an unlock done there is not overwritten by this locked
        // state.
        _lockedGraphics.SetActive(true);
        _unlockedGraphics.SetActive(false);

        base.Start();
    }

    public void SetUnlockAfter(THArtifactMapButton unlocksAfter)
    {
        _unlocksAfter = unlocksAfter;
    }

    public void SetupForBalancing(LevelBalancing levelBalancing, int index, float rotation)
    {
        LevelBalancing = levelBalancing;
        // The yaw in degrees that FocusOnButton turns the artifact to.
        _rotationFocusVector = new Vector3(0, rotation, 0);
        var levelResult = ScoreSystem.GetLevelResult(levelBalancing);
        if (levelResult != null)
        {
            // Marker i shows when i is below the star count; with 2 stars and 3 markers, the first
            // two are on.
            for (var i = 0; i < _stampMarkers.Length; i++)
            {
                _stampMarkers[i].SetActive(i < levelResult.starsReached);
            }
            if (_objectiveDoneHighlite != null)
            {
                _objectiveDoneHighlite.SetActive(levelResult.objectiveCompleted);
            }
        }
        else
        {
            for (var i = 0; i < _stampMarkers.Length; i++)
            {
                _stampMarkers[i].SetActive(false);
            }
            if (_objectiveDoneHighlite != null)
            {
                _objectiveDoneHighlite.SetActive(false);
            }
        }
        Index = index;
        if (_numberText != null)
        {
            // Shown one-based, so index 0 displays 1.
            _numberText.text = (index + 1).ToString();
        }
    }

    public override void OnButtonClicked()
    {
        if (IsInteractable && !PopupBaseWindow.BlockInput)
        {
            // SelectButton runs only after the rotation finishes and AfterRotationDelay has
            // passed.
            LastSelectedArtifactButtonIndex = Index;
            _selectedHighlite.SetActive(true);
            ArtifactMapManager.Instance.FocusOnButton(this, snap: false, GameParameters.Instance.ArtifactMapRotationCurve, () =>
            {
                SelectButton();
            });
        }
    }

    private void SelectButton(bool userClicked = true)
    {
        if (userClicked)
        {
            // An ad is required only when the world map button that opened this map requires one
            // and its page's previous gate is not bought. This needs that button to still be set,
            // and Hide clears it.
            BeforeLevelAdManager.RequiresAd = ArtifactMapManager.Instance.LastClickedWorldmapButtonButton.RequiresAd && !ArtifactMapManager.Instance
                .LastClickedWorldmapButtonButton
                .GetComponentInParent<WorldmapPage>()
                .IsPreviousGateBought();
            // Cutscenes start through the ad manager and return early, skipping the sibling reset,
            // highlight and particle below.
            if (LevelBalancing.IsCutscene)
            {
                SingletonAutoInstance<BeforeLevelAdManager>.Instance.ExecuteAfterAdIfRequired(LevelBalancing, () =>
                {
                    LevelsManifest.StartLevel(LevelBalancing);
                }, 0);
                return;
            }

            // Every other button under the same parent drops its highlight and particles.
            foreach (THArtifactMapButton button in transform.parent.GetComponentsInChildren<THArtifactMapButton>())
            {
                if (button != this)
                {
                    button.OnNewButtonSelected();
                }
            }

            // we need to delay this a bit, or the tweener may not start before the map is deactivated (and pastlevelpop might be deactivated)
            this.DelayExec(0.3f, () =>
            {
                WorldMapPastLevelPopup popup = MainMenuManager.Instance.PopWindow(PopupManager.popupList.WorldMapPastLevelPopup);
                popup.InitWithBalancing(LevelBalancing, ScoreSystem.GetLevelResult(LevelBalancing));
                popup.OnWindowOpenend += () =>
                {
                    // Input is released 0.1 s after the popup reports it has opened.
                    popup.DelayExec(0.1f, () =>
                    {
                        // make sure clicking this level again can't bug us out
                        PopupBaseWindow.BlockInput = false;
                    });
                };    
            });
        }
        // Reached after the popup is scheduled, so the highlight and particle play while the popup
        // is still pending.
        _unlockAnimator.SetTrigger("Highlighted");
        if (_onClickParticleInstance != null)
        {
            _onClickParticleInstance.Play();
        }
    }
    
    private void OnNewButtonSelected()
    {
        _selectedHighlite.SetActive(false);
        _unlockAnimator.SetTrigger("Normal");
        if (_onClickParticleInstance != null)
        {
            // Stops emission and also clears particles already emitted.
            _onClickParticleInstance.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        }
    }

    public Vector3 GetFocusEulerAngles()
    {
        return _rotationFocusVector;
    }
}
