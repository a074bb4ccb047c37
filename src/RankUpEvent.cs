using ELRENOR;
using UnityEngine;

/// <summary>
/// This event is raised every time a concubine is raised in rank.
/// </summary>
public class RankUpEvent : GameEvent<RankUpData> {
}

public class RankUpData {
	/// <summary>
	/// Carries the bonus granted by the new rank.
	/// </summary>
	public RankUpData(PastRankConfig.RankBonusConfig bonus) {
		this.Bonus = bonus;
	}

	public PastRankConfig.RankBonusConfig Bonus;
}
