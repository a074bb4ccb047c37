/*
 * Wraps the achievement book in a popup window and holds the overlay prefab that pages
 * instantiate. It switches to its own music on opening and back to the current location's music on
 * closing. While open it registers itself in WorldMapDayButton_UI.preventPopups, and once fully
 * opened it asks for the loading screen to close.
 */
using ELRENOR;
using UnityEngine;

public class AchievementsWindow : PopupBaseWindow
{
	[SerializeField] public AchievementLockedOverlay achievementLockedPrefab;
	[SerializeField] private Music achievementWindowMusic;

	public override void OnOpening()
	{
		if (MusicManager.Instance && achievementWindowMusic)
		{
			MusicManager.Instance.FadeIn(achievementWindowMusic);
		}
		base.OnOpening();
	}

	public override void OnClosing()
	{
		if (MusicManager.Instance && achievementWindowMusic)
		{
			MusicManager.Instance.FadeIn(Location.GetCurrentLocation().locationMusic);
		}
		base.OnClosing();
	}

	public override void Open()
	{
		enforceScreenRatio = true;
		
		//keep the reference
		WorldMapDayButton_UI.preventPopups = this;
		
		base.Open();
	}

	public override void Close()
	{
		WorldMapDayButton_UI.preventPopups = null;
		base.Close();
	}

	public override void OnOpened()
	{
		base.OnOpened();
		GameEventSystem.Events.requestCloseLoadingScreen.Invoke();
	}
}
