/*
 * Base for full-screen menu pages that are shown and hidden through a CanvasGroup. Awake stretches
 * the page to fill its parent and hides it. Show asks MainMenuManager to hide the other pages,
 * makes this page visible and interactive, and switches the museum camera on or off as the
 * subclass chooses. While the page is visible, Escape presses the subclass's back button, but not
 * during a short delay after Show.
 */
using MiveRix;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform), typeof(CanvasGroup))]
public class MainMenuPage<T> : ELRENOR.Singleton<T> where T : ELRENOR.Singleton<T>, IMainMenuPage
{
    private RectTransform _rectTransform;
    private CanvasGroup _canvasGroup;
    /// <summary>
    /// Show sets this and a delayed callback clears it 0.1 seconds later, so an Escape press inside
    /// that window is ignored.
    /// </summary>
    private bool _recentlyOpened;

    protected virtual bool RenderMuseumBackground
    {
        get { return false; }
    }

    protected virtual Button BackButton { get { return null; } }

    public bool IsVisible
    {
        get { return _canvasGroup.alpha > 0; }
    }

    [RequireBaseCall]
    protected override void Awake()
    {
        base.Awake();

        _rectTransform = GetComponent<RectTransform>();
        _canvasGroup = GetComponent<CanvasGroup>();
        _rectTransform.offsetMin = Vector2.zero;
        _rectTransform.offsetMax = Vector2.zero;
        _rectTransform.anchorMin = Vector2.zero;
        _rectTransform.anchorMax = Vector2.one;
        _rectTransform.pivot = new Vector2(0.5f, 0.5f);

        Hide();
    }

    protected virtual void Update()
    {
        if (!_recentlyOpened && IsVisible)
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                // The null-conditional calls mean pages without a back button ignore Escape.
                BackButton?.onClick?.Invoke();
            }
        }
    }

    public virtual void Show()
    {
        MainMenuManager.Instance.HideOthers(this as IMainMenuPage);

        _canvasGroup.alpha = 1;
        _canvasGroup.interactable = true;
        _canvasGroup.blocksRaycasts = true;

        _recentlyOpened = true;
        //Don't allow to back until we finish animating
        this.DelayExec(0.1f, () => { _recentlyOpened = false; });
        MuseumCamera.Instance.SetActive(RenderMuseumBackground);
    }

    public virtual void Hide()
    {
        _canvasGroup.alpha = 0;
        _canvasGroup.interactable = false;
        _canvasGroup.blocksRaycasts = false;
    }
}
