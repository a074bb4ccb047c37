/*
 * Carries the data for a dig find: its type, its currency value and the running count of that find
 * type including this one.
 */
using ELRENOR;
using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Event raised when Poppy digs an artifact or an optional
/// </summary>
public class DigFindEvent : GameEvent<DigFindEventData> {

}

public class DigFindEventData{

    /// <summary>
    /// NewDigFindAmount is the current count plus one, so two artifact pieces already found gives
    /// 3; types other than these two leave it at 0.
    /// </summary>
    public DigFindEventData(LevelBalancing.DigFindType type, int currencyValueFound) {
		Type = type;
		CurrencyValueFound = currencyValueFound;
		switch (type) {
			case LevelBalancing.DigFindType.Artifact:
				NewDigFindAmount = ScoreSystem.Instance.ArtifactPiecesFound + 1;
				break;

			case LevelBalancing.DigFindType.Optional:
				NewDigFindAmount = ScoreSystem.Instance.OptionalsFound + 1;
				break;
		}
    }

    public readonly LevelBalancing.DigFindType Type;
    public readonly int CurrencyValueFound;
	public readonly int NewDigFindAmount;
}
