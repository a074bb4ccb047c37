/*
 * Singleton that shows subtitle text in a window and hides it when a dialog is skipped, or when an
 * intro, outro, story telling or cinematic finishes or is skipped.
 */
using UnityEngine;
using static ELRENOR.GameEventSystem;
using TMPro;

public class SubtitleManager : ELRENOR.Singleton<SubtitleManager>
{
    [SerializeField]
    private GameObject subtitleWindow;
    [SerializeField]
    private TextMeshProUGUI text;

    private void OnEnable()
    {
        Events.dialogSkipped.AddListener(OnDialogSkipped, this);
        Events.introFinished.AddListener(OnCinematicFinished, this);
        Events.outroFinished.AddListener(OnCinematicFinished, this);
        Events.tellStoryFinished.AddListener(OnCinematicFinished, this);
        Events.cinematicSkipped.AddListener(OnCinematicFinished, this);
    }

    private void OnCinematicFinished()
    {
        CloseSubtitle();
    }

    private void OnDialogSkipped()
    {
        CloseSubtitle();
    }

    public bool IsOpened()
    {
        // activeInHierarchy is also false when a parent is inactive, even if the window itself is
        // active.
        return subtitleWindow.activeInHierarchy;
    }

    public void OpenWithText(string textToDisplay, bool pauses = true)
    {
        text.text = textToDisplay;
         
        subtitleWindow.gameObject.SetActive(true);

        // With pauses false, the text is shown without raising dialogShown.
        if (pauses)
        {
            Events.dialogShown.Invoke();
        }
    }

    public void CloseSubtitle()
    {
        subtitleWindow.gameObject.SetActive(false);
    }
}
