/*
 * Museum hub page with the museum backdrop enabled. It links back to the tent screen and forward
 * to the main and optional artifact screens. On each Show it refreshes the found/total counters
 * and lights the new-find highlights from saved flags, then runs the base Show.
 */
using System.Linq;
using ELRENOR;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MuseumMainScreen : MainMenuPage<MuseumMainScreen>, IMainMenuPage
{
    [SerializeField][Required]
    private Button _backButton;
    [SerializeField][Required] private Button _optionalArtifactsButton;
    [SerializeField][Required] private Button _mainArtifactsButton;

    [SerializeField][Required] private TextMeshProUGUI _artifactCounterText;
    [SerializeField][Required] private TextMeshProUGUI _optionalsCounterText;
    [SerializeField][Required] private GameObject _newArtifactFoundHighlight;
    [SerializeField] [Required] private GameObject _newOptionalFoundHighlight;

    protected override Button BackButton
    {
        get { return _backButton; }
    }
    
    protected override bool RenderMuseumBackground
    {
        get { return true; }
    }

    public static string OptionalArtifactAmountUnlockedText
    {
        // Formatted as found/total, so 3 unlocked of 12 gives "3/12". The artifact counter below
        // uses the same format.
        get { return string.Format("{0}/{1}", OptionalsSetup.Instance.GetUnlockedCount(), OptionalsSetup.Instance.Optionals.Count); }
    }

    public static string ArtifactUnlockedAmountText
    {
        get { return string.Format("{0}/{1}", GameParameters.Instance.AllArtifacts.Count(setup=>setup.IsFound()), GameParameters.Instance.AllArtifacts.Count); }
    }

    protected override void Awake()
    {
        base.Awake();
        _backButton.onClick.AddListener(TentScreen.Instance.Show);
        _optionalArtifactsButton.onClick.AddListener(() => MuseumOptionalArtifactsScreen.Instance.Show());
        _mainArtifactsButton.onClick.AddListener(() => MuseumMainArtifactsScreen.Instance.Show());
    }

    public override void Show()
    {
        _optionalsCounterText.SetText(OptionalArtifactAmountUnlockedText);
        var s = ArtifactUnlockedAmountText;
        _artifactCounterText.SetText(s);
        // A highlight shows only when the saved flag equals 1, and a missing key reads as 0. The
        // artifact sub-screens reset these flags to 0.
        _newArtifactFoundHighlight.SetActive(PlayerData.LoadInt("NewArtifactFound",0) == 1);
        _newOptionalFoundHighlight.SetActive(PlayerData.LoadInt("NewOptionalFound", 0) == 1);
        // The base Show runs last, after the texts and highlights are set.
        base.Show();
    }
}
