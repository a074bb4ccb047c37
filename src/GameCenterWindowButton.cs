using UnityEngine;
using UnityEngine.UI;

public class GameCenterWindowButton : MonoBehaviour
{
	private Button myButton;

	void OnEnable()
	{
		myButton = GetComponent<Button>();
		// A listener is added on each enable and never removed, so a button enabled twice opens
		// the UI twice per click.
		myButton.onClick.AddListener(OnButtonPressed);
	}

	void OnButtonPressed()
	{
		// Opens the platform's own achievements screen, not the in-game book.
		Achievements.AchievementsTracker.ShowAchievementsUI();
	}
}
