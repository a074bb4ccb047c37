/*
 * Drives the world map's page scroller and its title. Init fades in the current location's music,
 * moves to wantedPage and fires worldMapOpened. Every LateUpdate checks the current page, and on a
 * change the title fades out, switches to that location's localized name and fades back in. The
 * last selected level is saved by name and found again through LevelsManifest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI.Extensions;
using UnityEngine.UI;
using ELRENOR;

public class WorldMap_UI : Singleton<WorldMap_UI>
{
    [SerializeField]
    private TextMeshProUGUI titleText = null;
    [SerializeField]
    private float titleTransitionSpeed = 1.0f;

    /// <summary>
    /// Starts at -1 so the first LateUpdate always sets the title.
    /// </summary>
    private int displayedPage = -1;

    [SerializeField] private Location[] locations = null;

    [SerializeField] Location mainMenu;

    private const string LAST_LEVEL_PLAYED_KEY = "LAST_PLAYED_LEVEL";
    static SavedString lastSelectedLevelName = new SavedString(LAST_LEVEL_PLAYED_KEY, "");

    private ScrollSnap scrollSnap;
    /// <summary>
    /// Kept so that a GotoPage(int) call made before Init still takes effect when Init runs.
    /// </summary>
    private int wantedPage;

    public override IEnumerator Init()
    {
        if (Singleton<MusicManager>.Instance)
        {
            var location = Location.GetCurrentLocation();
            if (location)
            {
                Singleton<MusicManager>.Instance.FadeIn(location.locationMusic);
            }
        }
        scrollSnap = GetComponent<ScrollSnap>();
        scrollSnap.ChangePage(wantedPage);
        scrollSnap.ResetPage();

        GameEventSystem.Events.worldMapOpened.Invoke();

        return base.Init();
    }

    void DisplayLocationName()
    {
        int currentPageIndex = scrollSnap.CurrentPage();

        if (displayedPage == currentPageIndex)
            return;

        displayedPage = currentPageIndex;

        string text = "";
        // Pages with no matching entry in locations get an empty title and a warning.
        if (displayedPage >= locations.Length)
        {
            Debug.LogWarning("You haven't set enough locations in WorldMap_UI compared to the number of pages you need to display");
        }
        else
        {
            text = locations[displayedPage].displayName;
            text = Localization.Localize(text);
        }

        // Stops a fade in progress, so a fast page change starts a new fade instead of running
        // two.
        StopAllCoroutines();
        StartCoroutine(SetTitleText(text));
    }

    private IEnumerator SetTitleText(string title)
    {
        Color titleColor  = titleText.color;
        float wantedAlpha = 1.0f;
        // titleTransitionSpeed is the change in alpha per frame: 0.25 takes four frames out and
        // four back in, and the default 1.0 takes one frame each way.
        while (wantedAlpha > 0.0f)
        {
            wantedAlpha = Mathf.Clamp01(wantedAlpha - titleTransitionSpeed);
            titleColor.a = wantedAlpha;
            titleText.color = titleColor;
            yield return new WaitForEndOfFrame();
        }

        titleText.text = title;

        while (wantedAlpha < 1.0f)
        {
            wantedAlpha = Mathf.Clamp01(wantedAlpha + titleTransitionSpeed);
            titleColor.a = wantedAlpha;
            titleText.color = titleColor;
            yield return new WaitForEndOfFrame();
        }

        yield return null;
    }

    public static LevelBalancing lastSelectedlevel
    {
        get
        {
            // An empty saved name, or a missing manifest, gives null.
            if (string.IsNullOrEmpty(lastSelectedLevelName))
                return null;

            LevelsManifest man = ScriptableObjectSingleton<LevelsManifest>.Instance;
            if (man)
                return man.GetLevelByName(lastSelectedLevelName);
            return null;
        }
        set
        {
            // Only the asset's name is saved; the getter finds the level again by that name.
            lastSelectedLevelName.Value = value.name;
        }
    }

    private void LateUpdate()
    {
        DisplayLocationName();
    }

    public IEnumerator GotoPage(int page, Action onFinished)
    {
        scrollSnap.ChangePage(page);

        // Polls each frame until the scroller reports the target page, then waits 1.5 s before
        // calling onFinished.
        while (scrollSnap.CurrentPage() != page)
        {
            yield return null;
        }

        yield return new WaitForSeconds(1.5f);

        onFinished();
        yield break;
    }

    public void GotoPage(int page)
    {
        this.wantedPage = page;
        // If scrollSnap is not found yet, the page is only stored and Init applies it.
        if (scrollSnap)
        {
            scrollSnap.ChangePage(wantedPage);
            scrollSnap.ResetPage();
        }
    }

    public void GotoMainMenu()
    {
        LevelsManifest.GotoLocation(mainMenu);
    }
}
