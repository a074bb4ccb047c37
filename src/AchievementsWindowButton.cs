/*
 * Button that opens the achievements window and shows an alert while any achievement is not seen.
 * The alert refreshes on enable, on Refresh, and whenever an achievement is unlocked or marked
 * seen.
 */
using Achievements;
using ELRENOR;
using UnityEngine;

public class AchievementsWindowButton : PopupWindowButton<AchievementsWindow>
{
	[SerializeField] private GameObject alertObject;

	protected override void AwakeRegisterEvents(EventHolder events)
	{
		events.onAchievement.AddListener(UpdateUnlockAlert);
		events.onAchievementSeen.AddListener(UpdateUnlockAlert);
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		UpdateUnlockAlertGeneric();
	}

	void UpdateUnlockAlert (AchievementDefinition achievementDefinition)
	{
		UpdateUnlockAlertGeneric();
	}
	void UpdateUnlockAlert (AchievementPage page)
	{
		UpdateUnlockAlertGeneric();
	}

	void UpdateUnlockAlertGeneric()
	{
		// The update is skipped while the button is inactive; OnEnable refreshes the alert when
		// the button is shown again.
		if (gameObject.activeInHierarchy)
		{
			alertObject.SetActive(AchievementsTracker.GetInstance().IsThereAnyAchievementNotSeen());
		}
	}

	protected override void Refresh()
	{
		UpdateUnlockAlertGeneric();
	}
}
