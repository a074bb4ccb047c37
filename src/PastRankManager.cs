/*
 * Derives the player's rank from tickets, the total stars plus diamonds in ScoreSystem, compared
 * with each RankBonusConfig threshold in PastRankConfig. Queries scan RankBonus for the first rank
 * whose RequiredTickets exceed tickets plus an optional temporary amount, which relies on
 * thresholds ascending; ranks before it count as reached. When the shop opens it applies the
 * reached bonuses, and at the end of a shift it compares the reached-rank count with the one saved
 * in PlayerData.
 */
using UnityEngine;
using UnityEngine.Events;
using MiveRix;
using System.Linq;
using ELRENOR;

public class PastRankManager : ELRENOR.Singleton<PastRankManager>
{
    /// <summary>
    /// Collects outfit prefabs, in rank order, from every rank with NewOutfit set and a prefab
    /// assigned.
    /// </summary>
    public static GameObject[] GetAllOutfits()
    {
        return ScriptableObjectSingleton<PastRankConfig>.Instance.RankBonus.Where(r => r.NewOutfit && r.CharacterPrefab != null).Select(r => r.CharacterPrefab).ToArray();
    }

    /// <summary>
    /// Returns the first unreached rank, or the last rank once all are reached; with thresholds 0,
    /// 10, 25 and 12 tickets it returns the rank needing 25.
    /// </summary>
    public static PastRankConfig.RankBonusConfig GetNextRank(int withTemporaryStars = 0)
    {
        for (int i = 0; i < ScriptableObjectSingleton<PastRankConfig>.Instance.RankBonus.Length; i++)
        {
            if (ScriptableObjectSingleton<PastRankConfig>.Instance.RankBonus[i].RequiredTickets > GetCurrentTickets() + withTemporaryStars)
            {
                return ScriptableObjectSingleton<PastRankConfig>.Instance.RankBonus[i];
            }
        }

        return ScriptableObjectSingleton<PastRankConfig>.Instance.RankBonus.Last();
    }

    /// <summary>
    /// Returns the rank before the first unreached one, clamped to rank 0, or the last rank once
    /// all are reached; with thresholds 0, 10, 25 and 12 tickets that is the rank needing 10.
    /// </summary>
    public static PastRankConfig.RankBonusConfig GetCurrentRank(int withTemporaryStars = 0)
    {
        for (int i = 0; i < ScriptableObjectSingleton<PastRankConfig>.Instance.RankBonus.Length; i++)
        {
            if (ScriptableObjectSingleton<PastRankConfig>.Instance.RankBonus[i].RequiredTickets > GetCurrentTickets() + withTemporaryStars)
            {
                return ScriptableObjectSingleton<PastRankConfig>.Instance.RankBonus[Mathf.Clamp(i - 1, 0, ScriptableObjectSingleton<PastRankConfig>.Instance.RankBonus.Length - 1)];
            }
        }

        return ScriptableObjectSingleton<PastRankConfig>.Instance.RankBonus.Last();
    }

    /// <summary>
    /// Keeps the prefab of the last NewOutfit rank whose threshold is strictly below the tickets,
    /// or null if none qualifies.
    /// </summary>
    public static GameObject GetCurrentCharacterPrefab(int withTemporaryStars = 0)
    {
        GameObject prefab = null;

        foreach (var r in ScriptableObjectSingleton<PastRankConfig>.Instance.RankBonus)
        {
            if (r.RequiredTickets < GetCurrentTickets() + withTemporaryStars)
            {
                if (r.NewOutfit)
                {
                    prefab = r.CharacterPrefab;
                }
            }
        }

        return prefab;
    }

    /// <summary>
    /// Index of the first unreached rank, equal to the number of reached ranks when thresholds
    /// ascend, and Length once all are reached.
    /// </summary>
    public static int GetNextRankIndex(int withTemporaryStars = 0)
    {
        for (int i = 0; i < ScriptableObjectSingleton<PastRankConfig>.Instance.RankBonus.Length; i++)
        {
            if (ScriptableObjectSingleton<PastRankConfig>.Instance.RankBonus[i].RequiredTickets > GetCurrentTickets() + withTemporaryStars)
            {
                return i;
            }
        }

        return ScriptableObjectSingleton<PastRankConfig>.Instance.RankBonus.Length;
    }

    public static int[] GetBonussesForCurrentRank(int withTemporaryStars = 0)
    {
        int[] bonusses = new int[4];
        var ranks = ScriptableObjectSingleton<PastRankConfig>.Instance;

        // Counts one bonus per category for ranks before the next index. With next index 3,
        // ranks 0, 1 and 2 are counted.
        for (int i = 0; i < GetNextRankIndex(withTemporaryStars); i++)
        {
            var r = ranks.RankBonus[i];

            int index = (int)r.RankBonusCategory;
            bonusses[index] += 1;
        }

        return bonusses;
    }

    /// <summary>
    /// Returns the raw name key of the last reached rank, or "None" if the first threshold already
    /// exceeds the tickets.
    /// </summary>
    public static string GetUnlockedRankName(int withTemporaryStars = 0)
    {
        string result = "None";

        for (int i = 0; i < ScriptableObjectSingleton<PastRankConfig>.Instance.RankBonus.Length; i++)
        {
            if (ScriptableObjectSingleton<PastRankConfig>.Instance.RankBonus[i].RequiredTickets > GetCurrentTickets() + withTemporaryStars)
            {
                break;
            }

            result = ScriptableObjectSingleton<PastRankConfig>.Instance.RankNames[i];
        }

        return result;
    }

    public static int GetRequiredTicketsForRank(int rank)
    {
        return ScriptableObjectSingleton<PastRankConfig>.Instance.RankBonus[rank].RequiredTickets;
    }

    /// <summary>
    /// Callers need a remaining rank, because the index equals Length once every rank is reached.
    /// </summary>
    public static int GetRequiredTicketsForNextRank(int withTemporaryStars = 0)
    {
        return ScriptableObjectSingleton<PastRankConfig>.Instance.RankBonus[GetNextRankIndex(withTemporaryStars)].RequiredTickets;
    }

    public static int GetCurrentTickets()
    {
        return ScoreSystem.GetTotalStars() + ScoreSystem.GetTotalDiamonds();
    }

    private void OnEnable()
    {
        using (GameEventSystem.Context(this))
        {
            GameEventSystem.Events.openShop.AddListener(InitActiveRankBonuses);
            GameEventSystem.Events.endOfShiftContinuePressed.AddListener(OnEndOfShift);
        }
    }

    private void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    /// <summary>
    /// Skipped in the artefact info period. LastRank defaults to -1 and holds the reached-rank
    /// count, or -1 while ranks are disabled; going from 2 to 3 raises concubineRankIncreased, and
    /// every value, a drop included, is saved.
    /// </summary>
    private void OnEndOfShift()
    {
        if (Location.GetCurrentLocation().timePeriod == LevelTimePeriod.ARTEFACT_INFO)
        {
            return;
        }
        int lastRank = PlayerData.LoadInt("LastRank", -1);
        int currentRank = PastRankConfig.RanksEnabled ? GetNextRankIndex() : -1;
        if (currentRank > lastRank) {
            GameEventSystem.Events.concubineRankIncreased.Invoke();
        }
        PlayerData.SaveInt("LastRank", currentRank);
    }

    /// <summary>
    /// Applies each reached rank's bonus in order and stops at the first unreached threshold, then
    /// raises shoppingFinished; in the artefact info period it returns before raising it.
    /// </summary>
    private void InitActiveRankBonuses()
    {
        if (Location.GetCurrentLocation().timePeriod == LevelTimePeriod.ARTEFACT_INFO)
        {
            return;
        }

        int numStars = ScoreSystem.GetTotalStars() + ScoreSystem.GetTotalDiamonds();

        foreach (var rank in ScriptableObjectSingleton<PastRankConfig>.Instance.RankBonus)
        {
            if (rank.RequiredTickets > numStars)
            {
                break;
            }

            if (rank.Bonus != null)
            {
                rank.Bonus.ApplyToUpgradable(null);
            }
        }

        GameEventSystem.Events.shoppingFinished.Invoke();
    }
}
