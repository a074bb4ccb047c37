/*
 * Base asset for a game result that reports the largest mood gain it can grant.
 */
using UnityEngine;

public abstract class ResultGame : ScriptableObject
{
    public abstract int GetMaxMoodGain();
}
