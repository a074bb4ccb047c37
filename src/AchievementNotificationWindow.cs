/*
 * Fills a notification popup with a title, description and icon, and closes it after closingTime
 * seconds.
 */
using System.Collections;
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AchievementNotificationWindow : PopupBaseWindow
{
	[SerializeField] private TextMeshProUGUI _description;
	[SerializeField] private TextMeshProUGUI _title;
	[SerializeField] private Image _icon;
	[SerializeField] private float closingTime = 2;
	
	public void UpdateContent(string title, string description, Sprite icon)
	{
		_title.SetText(title);
        _description.SetText(description);
		_icon.sprite = icon;
		StartCoroutine(Closing());
	}

	IEnumerator Closing()
	{
		// A realtime wait keeps the close on schedule even when Time.timeScale is 0.
		yield return new WaitForSecondsRealtime(closingTime);

		Close();
	}
}
