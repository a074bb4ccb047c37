/*
 * Shared bases for museum sub-pages. MuseumSubScreen turns on the museum backdrop, exposes a
 * serialized back button to Escape handling and sends that button's click to the subclass's
 * GoBack. MuseumDetailView adds browsing one object at a time: ShowObject opens the view if it is
 * hidden and looks up the object in ObjectsToShow, and the arrow buttons step that index.
 * SetupObject marks the object seen, fills the name, description and dynasty texts, then lets the
 * subclass fill its visuals. OptionalArtifactMuseumDetailView applies this to found optionals.
 */
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public abstract class MuseumSubScreen<T> : MainMenuPage<T> where T:MainMenuPage<T>, IMainMenuPage
{
    [SerializeField] private Button _backButton;

    protected abstract void GoBack();

    protected override Button BackButton
    {
        get { return _backButton; }
    }

    protected override bool RenderMuseumBackground
    {
        get { return true; }
    }

    protected override void Awake()
    {
        base.Awake();
        _backButton.onClick.AddListener(GoBack);   
    }
}

public abstract class MuseumDetailView<T0, T1> : MuseumSubScreen<T0>, IMainMenuPage where T0 : MuseumSubScreen<T0>, IMainMenuPage where T1 : IMuseumObject
{
    [SerializeField] [Required] private Button _lastObjectButton;
    [SerializeField] [Required] private Button _nextObjectButton;

    [SerializeField] [Required] private TextMeshProUGUI[] _objectNameTexts;
    [SerializeField] [Required] private TextMeshProUGUI _objectDescriptionText;
    [SerializeField] [Required] private TextMeshProUGUI _objectDynastyText;

    private int _objectIndex;
    private T1 _objectToShow;

    /// <summary>
    /// The browsable list that the index refers to. AllObjects supplies the index passed to
    /// MarkSeen, so seen state is keyed by position in the full list.
    /// </summary>
    protected abstract List<T1> ObjectsToShow { get; }

    protected abstract List<T1> AllObjects { get; }

    protected abstract void OnObjectSetup(T1 objectToShow);

    protected override void Awake()
    {
        base.Awake();
        _lastObjectButton.onClick.AddListener(() => OnArrowButtonPressed(-1));
        _nextObjectButton.onClick.AddListener(() => OnArrowButtonPressed(1));
    }

    public void ShowObject(T1 objectToInspect)
    {
        if (!IsVisible)
        {
            Show();
        }

        int newObjectIndex = ObjectsToShow.IndexOf(objectToInspect);
        SetupObject(newObjectIndex);
    }

    private void OnArrowButtonPressed(int indexOffset)
    {
        SetupObject(_objectIndex + indexOffset);
    }

    private void SetupObject(int newObjectIndex)
    {
        _objectIndex = newObjectIndex;
        _objectToShow = ObjectsToShow[_objectIndex];
        
        // Uses the position in AllObjects, not in ObjectsToShow; the second found item, for
        // example, may be at index 5 of all objects.
        _objectToShow.MarkSeen(AllObjects.IndexOf(_objectToShow));

        foreach (TextMeshProUGUI objectNameText in _objectNameTexts)
        {
            objectNameText.text = _objectToShow.DisplayName.ToUpperInvariant();
        }

        _objectDescriptionText.text = _objectToShow.Description;
        _objectDynastyText.text = _objectToShow.DynastyName;

        // The arrows are disabled at the ends. With 4 objects, index 0 disables back and index 3
        // disables next.
        _lastObjectButton.interactable = _objectIndex > 0;
        _nextObjectButton.interactable = _objectIndex < ObjectsToShow.Count - 1;

        OnObjectSetup(_objectToShow);
    }

    public T1 CurrentObject { get { return _objectToShow; } }
}

public class OptionalArtifactMuseumDetailView : MuseumDetailView<OptionalArtifactMuseumDetailView, Optionals>
{
    [SerializeField][Required] private Image _optionalArtifactImage;

    private List<Optionals> _objectsToShow;

    protected override List<Optionals> ObjectsToShow
    {
        get
        {
            // The filtered list is built on first access and reused afterwards, so it reflects the
            // found state at that moment.
            if (_objectsToShow == null)
            {
                _objectsToShow = OptionalsSetup.Instance.Optionals.Where((optionals, i) => OptionalsSetup.IsOptionalFound(optionals)).ToList();
            }
            return _objectsToShow;
        }
    }

    protected override List<Optionals> AllObjects { get { return OptionalsSetup.Instance.Optionals; } }

    protected override void OnObjectSetup(Optionals objectToShow)
    {
        _optionalArtifactImage.sprite = objectToShow.Sprite;
        // Resizes the image to the optional's configured museum size.
        _optionalArtifactImage.GetComponent<RectTransform>().sizeDelta = objectToShow.MuseumImageSize;
    }

    protected override void GoBack()
    {
        MuseumOptionalArtifactsScreen.Instance.Show();
    }
}
