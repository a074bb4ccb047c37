using UnityEngine;
using UnityEngine.UI;

public class GameCenterWindowButton : MonoBehaviour
{
	private Button myButton;

	void OnEnable()
	{
		myButton = GetComponent<Button>();
		// A listener is added on each enable and removed on disable, so each click opens
		// the UI once.
		myButton.onClick.AddListener(OnButtonPressed);
	}

	void OnDisable()
	{
		myButton.onClick.RemoveListener(OnButtonPressed);
	}

	void OnButtonPressed()
	{
		// Opens the platform's own achievements screen, not the in-game book.
		Achievements.AchievementsTracker.ShowAchievementsUI();
	}
}
