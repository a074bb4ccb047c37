/*
 * Runs the skip overlay for cinematics, story telling and dialogs. When an intro or outro starts,
 * the panel shows and the cut-scene skip button appears only after hideSkipButtonDuration ms,
 * unless the intro flow forbids skipping. Story telling shows the panel without that button, and
 * the matching finished events hide the panel again. Dialog and tutorial events toggle the
 * separate dialog skip button and the panel's raycast blocking. Pressing a button raises
 * cinematicSkipped or dialogSkipped on GameEventSystem.
 */
using System.Collections;
using System.Collections.Generic;
using ELRENOR;
using MiveRix;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Skip : ELRENORMono
{
	[SerializeField]
	private GameObject SkipDialogPanel;
	[SerializeField]
	private Button SkipCutSceneButton;
	[SerializeField]
	private Button SkipDialogButton;
	[SerializeField]
	private int hideSkipButtonDuration = 2500;

	[CheatFunction(CheatCategory.InGame)]
	static void ForceSkipCutscene()
	{
		FindObjectOfType<Skip>().OnSkipCutsceneButtonPressed();
	}

	private void OnSkipCutsceneButtonPressed()
    {
		// The panel is hidden before the delayed event, so the overlay is gone during the 0.2
		// second wait.
		SkipDialogPanel.SetActive(false);

		// CurrentLevel is read only when the scheduler exists.
		if (LevelScheduler.Instance != null && LevelScheduler.Instance.CurrentLevel.IsCutscene)
		{
			PopupManager.ShowLoadingScreen(false);
		}
		// The skipped event fires 0.2 seconds later through DelayExec rather than right away.
		this.DelayExec(0.2f, () => GameEventSystem.Events.cinematicSkipped.Invoke());
	}

    private void OnEnable()
    {
        SkipCutSceneButton.onClick.AddListener(OnSkipCutsceneButtonPressed);
        SkipDialogButton.onClick.AddListener(OnSkipDialogButtonPressed);
        using (GameEventSystem.Context(this))
        {
            EventHolder e = GameEventSystem.Events;
            e.introStarted.AddListener(OnCinematicStarted);
            e.introFinished.AddListener(HidePanel);
            e.outroStarted.AddListener(OnCinematicStarted);
            e.outroFinished.AddListener(HidePanel);
            e.tellStoryStarted.AddListener(OnTellStoryStarted);
            e.tellStoryFinished.AddListener(HidePanel);
            e.dialogShown.AddListener(ShowDialogButton);
			e.tutorialBalloonOpened.AddListener(TutorialBalloonOpened);
			e.tutorialBalloonClosed.AddListener(TutorialBalloonClosed);
			e.tutorialPreventSkip.AddListener(OnTutorialPreventSkip);
        }
    }

	private void OnTutorialPreventSkip()
	{
		SkipDialogPanel.SetActive(true);
	}

	private void TutorialBalloonOpened()
	{
		// Turning off raycasts on the panel graphic lets taps pass through to the tutorial
		// balloon; the dialog skip button is hidden as well.
		SkipDialogPanel.GetComponent<NonDrawingGraphic>().raycastTarget = false;
		SkipDialogButton.gameObject.SetActive(false);
	}

	private void TutorialBalloonClosed()
	{
		SkipDialogPanel.GetComponent<NonDrawingGraphic>().raycastTarget = true;
	}

	private void ShowDialogButton()
	{
		SkipDialogButton.gameObject.SetActive(true);
	}

    private void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
        // The onClick listeners are removed too, so re-enabling does not add a second copy.
        SkipCutSceneButton.onClick.RemoveListener(OnSkipCutsceneButtonPressed);
        SkipDialogButton.onClick.RemoveListener(OnSkipDialogButtonPressed);
    }

	private void OnSkipDialogButtonPressed()
	{
		SkipDialogButton.gameObject.SetActive(false);
		GameEventSystem.Events.dialogSkipped.Invoke();
	}
	private void ShowPanel(bool showSkip)
    {
        SkipDialogPanel.SetActive(true);
        // The cut-scene button always starts hidden; only ShowSkipButtonLater or HidePanel turns
        // it back on.
        SkipCutSceneButton.gameObject.SetActive(false);
        if(showSkip && hideSkipButtonDuration > 0)
        {
            StartCoroutine(ShowSkipButtonLater());
        }
    }
    private void OnCinematicStarted()
    {
        var cutscene = MiveRix.Singleton<SylaZo.Scripts.IntroFlowManager>.Instance;
        // When PreventCutsceneSkip is set, the skip button stays hidden for the whole cinematic.
        bool act = !cutscene.PreventCutsceneSkip;

       	ShowPanel(act);
    }
    private IEnumerator ShowSkipButtonLater()
    {
        SkipCutSceneButton.gameObject.SetActive(false);
        // Converts milliseconds to seconds: 2500 waits 2.5 seconds.
        yield return new WaitForSeconds(hideSkipButtonDuration/1000f);
        SkipCutSceneButton.gameObject.SetActive(true);
    }
    private void HidePanel()
    {
        // Reactivates the button so it is not left hidden after a story or a cinematic that
        // prevented skipping.
        SkipCutSceneButton.gameObject.SetActive(true);
        SkipDialogPanel.SetActive(false);
    }
    private void OnTellStoryStarted()
    {
        ShowPanel(false);
    }
}
