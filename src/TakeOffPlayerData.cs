/*
 * Holds shared string constants for saved-data keys and end-of-shift labels, plus a cheat that
 * clears stored level data.
 */
using ELRENOR;
using UnityEngine;

public class TakeOffPlayerData
{
    public const string playerMoneyKeyName = "PlayerMoney";
    public const string playerDiamondsKeyName = "PlayerDiamonds";
    public const string TentTutorialPlayedKey = "TentTutorialPlayed";
    public const string ArtifactPuzzleDoneKey = "ArtifactPuzzleDone_";
    public const string ActiveWorldMapPage = "ActivePage";
    
    public const string EndOfShiftPastText = "End of Service";
    public const string EndOfShiftPresentText = "Knock off work";

    /// <summary>
    /// The cheat argument carries a balancing and a result, but only the balancing is passed to
    /// ScoreSystem.ClearLevelData.
    /// </summary>
    [CheatFunction(CheatCategory.Data)]
    public static void DeleteProgress(CheatLevelResultAndBalancing aResult)
    {
        ScoreSystem.ClearLevelData(aResult.balancing);
    }

    public class CheatLevelResultAndBalancing
    {
        public LevelBalancing balancing;
        public ScoreSystem.LevelResult result;
    }
}
