/*
 * Intercepts plays of listed levels from the world map to ask the player for a rating. When a
 * WorldMapDayButton_UI raises unlockedPlayed, a player who has already rated goes straight to the
 * button's click. For a level whose balancing is in the list, a dialog appears first, and choosing
 * the second button stores the Rated preference. After the dialog closes and a one second wait,
 * the button is clicked only if autoOpenPlay is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ELRENOR;
using ghsdk;

public class RatingEvent : ELRENORMono {

	[SerializeField] LevelBalancing[] _levelBalancings;
	[SerializeField] bool autoOpenPlay;

	void Start () {
		GameEventSystem.Events.unlockedPlayed.AddListener(OnUnlockPlayed, this);
	}
	private void OnUnlockPlayed(WorldMapDayButton_UI worldMapDayButton)
	{
		// GetInt returns 0 for a missing key, so the prompt keeps applying until Rated is stored
		// as 1.
		if (PlayerPrefs.GetInt("Rated") == 1)
		{                                
			worldMapDayButton.OnButtonClicked();
			return;
		}
		// Each entry is compared by reference against the button's balancing. When Rated is unset
		// and no entry matches, the handler returns without clicking the button.
		for (int i = 0; i < _levelBalancings.Length; i++)
		{
			if ( _levelBalancings[i] == worldMapDayButton.balancing)
			{
				StartCoroutine(LaunchRatingPrompt(worldMapDayButton));
				return;
			}
		}

	}


	System.Collections.IEnumerator LaunchRatingPrompt(WorldMapDayButton_UI worldMapDayButtonUi)
	{
		yield return new WorldMapDayButton_UI.CustomYield(1);
        bool waiting = true;
        TMPPopupDialog popup = PopupManager.PopWindow<TMPPopupDialog>(PopupManager.popupList.dialogPopup);
        // clicked 1 matches the second key in the button array. Any other answer leaves Rated
        // unset, so the prompt returns on the next listed level.
        popup.Init((int clicked) =>
        {
            popup.Close(() =>
            {
                waiting = false;
                if (clicked == 1)
                {
                    PlayerPrefs.SetInt("Rated", 1);
                }			
            });
        },
            "GUI_RatingPrompt_Title",
            "GUI_RatingPrompt_Content",
            new string[] { "GUI_RatingPrompt_Later", "GUI_RatingPrompt_Rate"});
        // Polled each frame until the close callback clears waiting.
        while (waiting)
        {
            yield return null;
        }
        yield return new WaitForSeconds(1);
		if (autoOpenPlay)
        {
			worldMapDayButtonUi.OnButtonClicked();
		}
	}
	[CheatFunction(CheatCategory.Global)]
	public static void LoadPrompt()
	{
		TMPPopupDialog popup = PopupManager.PopWindow<TMPPopupDialog>(PopupManager.popupList.dialogPopup);
		// Shows the same dialog with literal texts; it resumes no level.
		popup.Init((int clicked) =>
		{
			popup.Close(() =>
			{
				if (clicked == 1)
                {
                    PlayerPrefs.SetInt("Rated", 1);
				}				
			});
		},
			"Rating prompt",
			"Want to rate this game ?",
			new string[] { "Later", "Rate" });

	}
	void OnRateButton()
    {
        PlayerPrefs.SetInt("Rated", 1);  
	}

}
