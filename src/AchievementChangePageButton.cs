/*
 * Drives one tab button of the achievement book, where each button stands for a spread of two
 * pages. The button highlights itself when the book reports its spread as current, and shows an
 * alert when either of its pages is still unseen. Pressing it raises the button-pressed event with
 * its spread index, which the viewer turns into a left page index. The viewer then raises the
 * page-change event that restyles the buttons.
 */
using ELRENOR;
using ELRENOR.Core;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class AchievementChangePageButton : MonoBehaviour
{
	[SerializeField] private Sprite normalSprite;
	[SerializeField] private Sprite selectedSprite;
	
	[Space]
	[Header("Text")]
	[SerializeField] private Color normalColor;
	[SerializeField] private Color selectedColor;

	[Space]
	[SerializeField] private int index; //page index on the button, not page index
	
	[Space]
	[SerializeField] private GameObject alertObject;

	private Image targetImage;
	private TextMeshProUGUI targetText;

	void OnEnable()
	{
		targetImage = GetComponent<Image>();
		targetText = GetComponentInChildren<TextMeshProUGUI>();

		GameEventSystem.Events.achievementBookPageChange.AddListener(OnAchievementBookPageChange, this);

		using (var context = GameEventSystem.Context(this))
		{
		}

		// On enable the sprite assumes spread 0 is shown; the text colour is set only once a
		// page-change event arrives.
		targetImage.sprite = index == 0 ? selectedSprite : normalSprite;

		UpdateUnlockAlert(index); //arg pageIndex
	}

	void OnDisable()
	{
		GameEventSystem.UnregisterFromAllEvents(this);
	}

	void OnAchievementBookPageChange(int arg0)
	{
		targetImage.sprite = arg0 == index ? selectedSprite : normalSprite;
		targetText.color = arg0 == index ? selectedColor : normalColor;
	}

	public void OnButtonPressed()
	{
		GameEventSystem.Events.achievementBookButtonPressed.Invoke(index);
	}

	
	void UpdateUnlockAlert(AchievementPage page)
	{
		if (page.pageIndex == index * 2 || page.pageIndex == index * 2 + 1)
		{
			Debug.Log("achievement page on achievement page button index : "
			          + page.pageIndex + " on page button : " + index);
			alertObject.SetActive(Achievements.AchievementsTracker.GetInstance().IsAchievementPageUnseen(page.pageIndex));
		}
	}
	void UpdateUnlockAlert (int pageIndex)
	{
		// Spread n covers pages 2n and 2n+1, so button index 3 checks pages 6 and 7, and the alert
		// shows if either one is unseen.
		alertObject.SetActive(Achievements.AchievementsTracker.GetInstance().IsAchievementPageUnseen(pageIndex * 2) 
		                      || Achievements.AchievementsTracker.GetInstance().IsAchievementPageUnseen(pageIndex * 2 + 1));
	}
}
