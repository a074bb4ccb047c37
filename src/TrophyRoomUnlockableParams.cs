/*
 * Holds the trophy room's list of unlockables, each keyed by unlock_id with a star requirement and
 * a diamond cost. Lookups scan the list and take the first matching id. Unlocked and seen flags
 * are kept in PlayerData under prefixed keys, where 1 means true.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ELRENOR;

public class TrophyRoomUnlockableParams : ScriptableObjectSingleton<TrophyRoomUnlockableParams>
{
    [Serializable]
    public struct UnlockableParam
    {
        public string unlock_id;
        public int starsRequired;
        public int diamondsRequired;
    }

    public List<UnlockableParam> UnlockableParams;

    /// <summary>
    /// An unknown id logs a warning and returns 0, which makes the item free.
    /// </summary>
    public int DiamondCost(string p_unlock_id)
    {
        foreach (UnlockableParam param in UnlockableParams)
        {
            if (param.unlock_id == p_unlock_id)
                return param.diamondsRequired;
        }

        Debug.LogWarning("Couldn't find diamond cost for " + p_unlock_id);
        return 0;
    }

    public int StarsRequired(string p_unlock_id)
    {
        foreach (UnlockableParam param in UnlockableParams)
        {
            if (param.unlock_id == p_unlock_id)
                return param.starsRequired;
        }

        Debug.LogWarning("Couldn't find stars required for " + p_unlock_id);
        return 0;
    }

    /// <summary>
    /// Counts locked entries the player can afford; a cost of 10 with 10 diamonds counts.
    /// </summary>
    public int NumberOfUnlocksAvailableForBuy()
    {
        int availableUnlocksForBuy = 0;

        foreach (UnlockableParam param in UnlockableParams)
        {
            if (!IsUnlocked(param.unlock_id) && (param.diamondsRequired <= ScoreSystem.GetAvailableDiamonds()))
                availableUnlocksForBuy++;
        }

        return availableUnlocksForBuy;
    }

    public bool IsUnlocked(string unlock_id)
    {
        string unlockKey = "unlocked_" + unlock_id;
        // A key that was never saved reads as 0, so the item counts as locked; any value other
        // than 1 also counts as locked.
        return PlayerData.LoadInt(unlockKey, 0) == 1;
    }

    public bool HasSeenUnlock(string unlock_id)
    {
        string unlockKey = "HasSeenUnlockable_" + unlock_id;
        return PlayerData.LoadInt(unlockKey, 0) == 1;
    }

    /// <summary>
    /// Returns true for the first entry that has not been seen and is affordable, whether or not it
    /// is unlocked.
    /// </summary>
    public bool IsAnyUnseenTrophyItem()
    {
        foreach (UnlockableParam param in UnlockableParams)
        {
            if(HasSeenUnlock(param.unlock_id) || param.diamondsRequired > ScoreSystem.GetAvailableDiamonds())
                continue;

            return true;
        }

        return false;
    }
}
