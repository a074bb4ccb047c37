/*
 * Ends the objective successfully once the score reaches the star threshold at index maxCount - 1,
 * e.g. the second star for maxCount 2.
 */
using ELRENOR;

public class ReachXStarsTracker : CountingDataObjectiveTracker
{
	private LevelBalancing level;
	private int wantedIndex;

	private void OnScoreChanged(int newScore)
	{
		// Thresholds are checked in order and the loop stops at the first one not reached, so
		// success needs every lower star too. Example: starScore {100, 250, 400}, wantedIndex 1
		// and score 300 pass index 0 and then index 1, which calls End(true).
		for (int i = 0; i < level.starScore.Length; i++)
		{
			if (newScore < level.starScore[i])
			{
				break;
			}

			if (i == wantedIndex)
			{
				End(true);
			}
		}
	}

	public override void ShutDown()
	{
		GameEventSystem.UnregisterFromAllEvents(this);
	}

	protected override void InitInternal()
	{
		base.InitInternal();
		using (GameEventSystem.Context(this))
		{
			GameEventSystem.Events.scoreChanged.AddListener(OnScoreChanged);
		}

		level = Singleton<LevelScheduler>.Instance.CurrentLevel;
		wantedIndex = maxCount - 1;
	}
}
