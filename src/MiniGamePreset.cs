/*
 * Asset holding a mini-game's difficulty, its duration in milliseconds (5000 gives 5 seconds) and
 * its heart times.
 */
using UnityEngine;

public class MiniGamePreset : ScriptableObject
{
    public enum eMiniGameDifficulty
    {
        easy,
        medium,
        hard
    }

    public eMiniGameDifficulty difficulty;
    public int gameDuration = 5000;
    public int[] heartsTimes;

    public float GameDurationInSeconds => gameDuration * .001f;
}
