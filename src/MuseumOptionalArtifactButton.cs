/*
 * One tile in the optional artifacts grid. Setup stores the optional and hands it this tile's
 * highlight object. Sprite, background and button are enabled only when the optional is found, and
 * the highlight is keyed by the optional's position in the optionals list. A click opens the
 * optional in the detail view.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class MuseumOptionalArtifactButton : MonoBehaviour
{
    [Required]
    [SerializeField] private Image _artifactSprite;
    [Required]
    [SerializeField] private Image _unlockedBackground;
    [Required]
    [SerializeField] private GameObject _newHighlight;

    public Optionals Optional { get; private set; }

    private void Awake()
    {
        GetComponent<Button>().onClick.AddListener(() =>
        {
            OptionalArtifactMuseumDetailView.Instance.ShowObject(Optional);
        });
    }

    public void Setup(Optionals optional)
    {
        Optional = optional;
        optional.NewHighlight = _newHighlight;
        Button button = GetComponent<Button>();
        _artifactSprite.sprite = optional.Sprite;
        if (OptionalsSetup.IsOptionalFound(optional))
        {
            _artifactSprite.enabled = true;
            _unlockedBackground.enabled = true;
            // Disabling the Button component itself, not just making it non-interactable, stops
            // unfound tiles from responding to clicks.
            button.enabled = true;
            _newHighlight.SetActive(optional.IsNew(OptionalsSetup.Instance.Optionals.IndexOf(optional)));
        }
        else
        {
            _artifactSprite.enabled = false;
            _unlockedBackground.enabled = false;
            button.enabled = false;
        }
    }
}
