/*
 * Builds one artifact-map button per configured anchor from a list of level balancings, chaining
 * each button to unlock after the previous one. When a new level is unlocked, it focuses the map
 * on the button just before it. ArtifactMapButtons stays null until Setup runs, and
 * CurrentArtifactButtonIndex and the unlock handler both read it. Awake hides the first child and
 * caches the spline renderers that Setup initializes and HideSplines turns off.
 */
using System.Collections.Generic;
using ELRENOR;
using MiveRix;
using Unity.IL2CPP.CompilerServices;
using UnityEngine;
using UnityEngine.Serialization;
using SylaZo.Scripts.UI.MapSplines;

[Il2CppSetOption(Option.NullChecks, false)]
[Il2CppSetOption(Option.ArrayBoundsChecks, false)]
[Il2CppSetOption(Option.DivideByZeroChecks, false)]
public class ArtifactMap : MonoBehaviour
{
    [FormerlySerializedAs("_radius")] [SerializeField]
    private float _gizmoRadius = 42f;

    static readonly Color _gizmoColor = new Color(67, 200, 255, 0.65f);

    [SerializeField] RectTransform[] _buttonPositions;
    /// <summary>
    /// One rotation per button position, in degrees. Setup replaces a missing or mismatched array
    /// with zeros.
    /// </summary>
    [SerializeField] [Range(0, 360f)]
    float[] _rotations;

    MapSplineRenderer[] _mapSplines;

    void Awake()
    {
        transform.GetChild(0).gameObject.SetActive(false);
        _mapSplines = GetComponentsInChildren<MapSplineRenderer>();
    }

    void OnEnable()
    {
        using (GameEventSystem.Context(this))
        {
            GameEventSystem.Events.newLevelUnlocked.AddListener(OnNewLevelUnlocked);
        }
    }

    void OnNewLevelUnlocked(THMapButtonBase arg0)
    {
        if (!(arg0 is THArtifactMapButton button))
        {
            return;
        }

        // This is the unlocked button's index minus one, so unlocking button 3 focuses button 2.
        // The first button (index 0 gives -1) and a button not in the array (-1 gives -2) are
        // skipped.
        var nextButtonIndex = System.Array.IndexOf(ArtifactMapButtons, button) - 1;
        if (nextButtonIndex >= 0)
        {
            // Input blocking on popups is released by the callback passed here to the focus move.
            ArtifactMapManager.Instance.FocusOnButton(ArtifactMapButtons[nextButtonIndex],
                true, GameParameters.Instance.ArtifactMapRotationCurve, () => PopupBaseWindow.BlockInput = false);
        }
    }

    public void HideSplines()
    {
        foreach (var spline in _mapSplines)
        {
            spline.gameObject.SetActive(false);
        }
    }

    public THArtifactMapButton[] ArtifactMapButtons { get; private set; }

    public int CurrentArtifactButtonIndex
    {
        get
        {
            // Uses the static last-selected index only when IsInRange accepts it for the current
            // button count; otherwise it returns 0.
            if (!THArtifactMapButton.LastSelectedArtifactButtonIndex.IsInRange(ArtifactMapButtons.Length))
            {
                return 0;
            }

            return THArtifactMapButton.LastSelectedArtifactButtonIndex;
        }
    }

    public void Setup(List<LevelBalancing> levels, bool initiallyShow = true)
    {
        // The array is sized before the count check below. If that check fails, it stays filled
        // with nulls.
        ArtifactMapButtons = new THArtifactMapButton[_buttonPositions.Length];

        if (_rotations == null || _rotations.Length != _buttonPositions.Length)
        {
            _rotations = new float[_buttonPositions.Length];
        }

        THArtifactMapButton previousButton = null;
        // Positions and levels must match one-to-one. On a mismatch, Setup logs an error and
        // returns before creating any button or initializing splines.
        if (_buttonPositions.Length != levels.Count)
        {
            Debug.LogError("Amount of setup levelbalancings does not fit the amount of buttons");
            return;
        }

        for (var i = 0; i < levels.Count; i++)
        {
            var position = _buttonPositions[i].position;
            var rotation = _buttonPositions[i].rotation;
            // Each button is instantiated as a child of this map, at its anchor's world position
            // and rotation, from the prefab chosen for that level's balancing.
            ArtifactMapButtons[i] =
                Instantiate(ArtifactMapManager.Instance.GetButtonForBalancing(levels[i]),
                    position, rotation, transform);
            ArtifactMapButtons[i].SetupForBalancing(levels[i], i, _rotations[i]);
            // The first button gets null and every later one unlocks after its predecessor,
            // forming a linear chain.
            ArtifactMapButtons[i].SetUnlockAfter(previousButton);
            // Appends the loop index to the instance name, making names differ per position.
            ArtifactMapButtons[i].name += i;
            if (!initiallyShow)
            {
                ArtifactMapButtons[i].gameObject.SetActive(false);
            }

            previousButton = ArtifactMapButtons[i];
        }

        // Splines are initialized only after all buttons exist.
        foreach (var mapSplineRenderer in _mapSplines)
        {
            mapSplineRenderer.Initialize();
        }
    }
}
