/*
 * Persistent singleton exposing two level balancing assets, one for the credits and one for the
 * game's end.
 */
using ELRENOR;
using UnityEngine;

public class CreditsEndManager : PersistentSingleton<CreditsEndManager>
{
    public LevelBalancing creditsLevel;
    public LevelBalancing endGameLevelBalancing;
}
