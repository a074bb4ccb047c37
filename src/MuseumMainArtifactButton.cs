/*
 * Drives one artifact slot in a horizontal snapping carousel. Setup binds the slot to an artifact
 * and index, and shows the preview and new-highlight only when the artifact is found. Scroll
 * updates rescale the slot by its horizontal position, and only the found artifact on the current
 * page can be pressed. A finished artifact puzzle reruns Setup with the stored artifact and index,
 * and a click opens the artifact in the detail view.
 */
using ELRENOR;
using Sirenix.OdinInspector;
using MiveRix;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class MuseumMainArtifactButton : MonoBehaviour
{
    [SerializeField] private Image _artifactImage;
    [Required]
    [SerializeField] private GameObject _newHighlight;
    [SerializeField] private AnimationCurve _sizeCurve;

    public ArtifactSetup Artifact { get; private set; }
    private HorizontalScrollSnap _snap;
    
    private Button _button;
    private int _buttonIndex;
    private RectTransform _rectTransform;
    private Camera _worldCamera;
    private Material _glowMaterial;
    private Vector2 _point5;


    private void Awake()
    {
        _button = GetComponent<Button>();
        _button.onClick.AddListener(OnClick);
        _snap = GetComponentInParent<HorizontalScrollSnap>();
        // Gives this button its own copy of the material, so the glow values set here do not
        // change other images that share the original material.
        _glowMaterial = Instantiate(_artifactImage.material);
        _artifactImage.material = _glowMaterial;
        _rectTransform = GetComponent<RectTransform>();
        _worldCamera = _rectTransform.root.GetComponent<Canvas>().worldCamera;
        _point5 = new Vector2(0.5f, 0.5f);
    }

    private void OnEnable()
    {
        using (GameEventSystem.Context(this))
        {
            GameEventSystem.Events.artifactPuzzleComplete.AddListener(OnArtifactPuzzleComplete);
        }
    }

    private void OnDisable()
    {
        GameEventSystem.Events.artifactPuzzleComplete.RemoveListener(OnArtifactPuzzleComplete);
    }

    private void OnArtifactPuzzleComplete(ArtifactSetup arg0)
    {
        Setup(Artifact, _buttonIndex);
    }

    public void UpdateOnScroll()
    {
        // Horizontal position in the canvas-relative normalized coordinate system, clamped below
        // to 0..1 before the size curve is sampled; a value of 1.3, for example, is treated as 1.
        var centerPoint = RteExtensionMethods.GetPosition(_rectTransform, CoordinateSystem.AsChildOfCanvasNormalized, true).x;
        var normalizedDistanceFromCenter = Mathf.Clamp01(centerPoint);
        _rectTransform.pivot = _point5;
        transform.localScale = _sizeCurve.Evaluate(normalizedDistanceFromCenter).ToVector3();

        // Only the slot matching the snap's current page can be pressed, and only if its artifact
        // is found. That slot gets glow value 2; every other slot gets 32.
        if (_buttonIndex == _snap._currentPage)
        {
            _button.interactable = Artifact.IsFound();
            _artifactImage.material.SetFloat("_GlowPow", 2f);
        }
        else
        {
            _button.interactable = false;
            _artifactImage.material.SetFloat("_GlowPow", 32f);
            }
    }

    public void Setup(ArtifactSetup artifact, int buttonIndex)
    {
        _button = GetComponent<Button>();
        _buttonIndex = buttonIndex;
        Artifact = artifact;
        artifact.NewHighlight = _newHighlight;
        var found = artifact.IsFound();
        _button.interactable = found;
        if (found)
        {
            _artifactImage.color = Color.white;
            _artifactImage.sprite = artifact.PreviewImage;
            _artifactImage.material = _glowMaterial;
            _newHighlight.SetActive(artifact.IsNew(buttonIndex));
        }
        else
        {
            _artifactImage.material = null;
        }
    }

    private void OnClick()
    {
        if (Artifact != null)
        {
            MuseumMainArtifactsDetailView.Instance.ShowObject(Artifact);
        }
    }
}
