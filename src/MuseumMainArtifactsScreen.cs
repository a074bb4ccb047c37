/*
 * Carousel screen over all main artifacts. Awake gathers the child slot buttons, stores half the
 * scroll snap's width in viewport units, and wires the page-change and show handlers. Start binds
 * slot i to artifact i and forwards every scroll change to all slots. Selecting a page shows the
 * artifact's name, or question marks if it is not found, and enables the show button only for
 * found artifacts.
 */
using System.Collections.Generic;
using System.Linq;
using ELRENOR;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using TMPro;

public class MuseumMainArtifactsScreen : MuseumSubScreen<MuseumMainArtifactsScreen>, IMainMenuPage
{
    [SerializeField] [Required] private HorizontalScrollSnap _scrollSnap;
    [SerializeField] [Required] private Button _showButton;
   
    [SerializeField] [Required] private TextMeshProUGUI _nameText;
    [SerializeField] [Required] private TextMeshProUGUI _unlockedCountText;

    /// <summary>
    /// Half of the x component of the scroll snap's size after conversion through the canvas
    /// camera's WorldToViewportPoint.
    /// </summary>
    public static float ScrollSnapHalfedWidth { get; private set; }

    private MuseumMainArtifactButton[] _buttons;

    private List<ArtifactSetup> ArtifactsToShow
    {
        get { return GameParameters.Instance.AllArtifacts; }
    }

    protected override void Awake()
    {
        base.Awake();
        _buttons = GetComponentsInChildren<MuseumMainArtifactButton>();
        ScrollSnapHalfedWidth = transform.root
                                    .GetComponent<Canvas>().worldCamera
                                    .WorldToViewportPoint(_scrollSnap.GetComponent<RectTransform>().sizeDelta).x / 2;
        _scrollSnap.OnSelectionChangeEndEvent.AddListener(OnArtifactSelected);
        _showButton.onClick.AddListener(ShowArtifact);
        // Fills the name text and show button for the first page before any scrolling happens.
        OnArtifactSelected(0);
    }

    private void Start()
    {
        _scrollSnap._scroll_rect.onValueChanged.AddListener(OnScroll);

        for (var i = 0; i < _buttons.Length; i++)
        {
            // Needs at least as many artifacts as child slot buttons, because the indices line up
            // one to one.
            _buttons[i].Setup(ArtifactsToShow[i], i);
        }
    }

    private void OnScroll(Vector2 arg0)
    {
        for (var i = 0; i < _buttons.Length; i++)
        {
            var button = _buttons[i];
            button.UpdateOnScroll();
        }
   }

    protected override void GoBack()
    {
        MuseumMainScreen.Instance.Show();
    }

    private void ShowArtifact()
    {
        var item = ArtifactsToShow[_scrollSnap._currentPage];
        if (item.IsFound())
        {
            MuseumMainArtifactsDetailView.Instance.ShowObject(item);
        }
    }

    private void OnArtifactSelected(int i)
    {
        var artifactSetup = ArtifactsToShow[i];
        var found = artifactSetup.IsFound();
        if (found)
        {
            _nameText.text = artifactSetup.DisplayName;
        }
        else
        {
            _nameText.text = "?????";
        }
        _showButton.interactable = found;
    }

    public override void Show()
    {
        base.Show();
        _unlockedCountText.text = MuseumMainScreen.ArtifactUnlockedAmountText;
        // Clears the saved new-artifact flag once no slot's highlight is still active.
        if (_buttons.All(b=>!b.Artifact.NewHighlight.activeSelf))
            PlayerData.SaveInt("NewArtifactFound",0);
    }
}
