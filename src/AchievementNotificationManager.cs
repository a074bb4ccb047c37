/*
 * Listens for unlocked achievements for the lifetime of the persistent singleton. For each one it
 * pops a notification window with the localized title, description and image, then plays the
 * unlock sound. The cheat entry raises the same event for an achievement looked up by position, so
 * a cheat unlock follows the same path as a real one.
 */
using Achievements;
using ELRENOR;
using UnityEngine;

public class AchievementNotificationManager : PersistentSingleton<AchievementNotificationManager>
{
	[SerializeField] private AchievementNotificationWindow prefab;
	
	public override void Awake()
	{
		base.Awake();

		using (var context = GameEventSystem.Context(this))
		{
			var events = context.ToEventHolder();

			events.onAchievement.AddListener(this.OnAchievementUnlocked);
		}
	}

	void OnAchievementUnlocked(AchievementDefinition definition)
	{
		var notificationWindow = PopupManager.PopWindow(prefab);
		notificationWindow.UpdateContent(definition.titleLocaId.Localize(), definition.achievedDescription.Localize(), definition.image);

		// When a level scheduler exists and its progress is below 1, the notification is moved 100
		// units down.
		if (LevelScheduler.Instance && LevelScheduler.Instance.GetLevelProgressPercentage() < 1)
		{
			notificationWindow.transform.position -= new Vector3(0, 100, 0);
		}

		
		SFXSingletonPlayer.Instance.Play(ScriptableObjectSingleton<GameParameters>.Instance.onAchievementUnlockedSFX, ScriptableObjectSingleton<GameParameters>.Instance.scoreAMG);
	
		Debug.Log("Instating notifcation achievement : : \n".InRed() + definition.ToString().InBlue());
	}
	
	
	[CheatFunction(CheatCategory.Global, true)]
	static void UnlockAchievement(int position)
	{
		AchievementDefinition def = AchievementsTracker.GetInstance().GetAchievementByPosition(position);

		Debug.Log("Unlock achievement");
		
		if (def != null)
		{
			Debug.Log(("achievement definition ? ").ToUpper().InRed() + "" + def);
			GameEventSystem.Events.onAchievement.Invoke(def);
		}
	}
}
