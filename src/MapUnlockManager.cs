/*
 * Tracks three map gates, each tied to a serialized list of levels. A gate counts as unlocked when
 * a player-data key has been saved for it or IAPManager reports it bought. UnlockGateWithTreasures
 * writes that key, IsGateUnlocked reads it, and the treasure methods compare optional objects
 * found against each level's requirement. Indices outside 0..2 give false, (0,0) or no action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PellaNo;
using ELRENOR;
using UnityEngine;

public class MapUnlockManager : MiveRix.Singleton<MapUnlockManager> {
    [SerializeField] private List<LevelBalancing> _gate1StarsNeeded;
    [SerializeField] private List<LevelBalancing> _gate2StarsNeeded;
    [SerializeField] private List<LevelBalancing> _gate3StarsNeeded;
    
    private const string GateUnlockedSaveString = "GateUnlocked_";
    public bool HasEnoughTreasuresForGate(int index) {
        if (index > 2 || index < 0) {
            return false;
        } 
        
        var levels = GetLevelsForIndex(index);
        return HasAllTreasures(levels);
    }

    private List<LevelBalancing> GetLevelsForIndex(int index) {
        if (index == 0)
            return _gate1StarsNeeded;
        if (index == 1)
            return _gate2StarsNeeded;
        if (index == 2)
            return _gate3StarsNeeded;
        return null;
    }

    private bool HasAllTreasures(List<LevelBalancing> levels) {
        // A level with no stored result counts as 0 found, so it passes only if it needs 0
        // optionals. An empty list returns true. Example: needs 3, found 2, so false.
        return levels.All(l => l.digFindConfig.OptionalsToFind == (ScoreSystem.GetLevelResult(l)?.optionalObjectsFound ?? 0));
    }
    
    public Tuple<int, int> GetTreasuresCurrentAndNeededForGate(int index) {
        if (index > 2 || index < 0) {
            return new Tuple<int, int>(0, 0);
        } 
        
        var levels = GetLevelsForIndex(index);
        int current = 0;
        int full = 0;
        
        // Example: two levels needing 3 and 2 optionals, with 3 and 0 found, give (3, 5).
        foreach (var l in levels) {
            full += l.digFindConfig.OptionalsToFind;
            current += ScoreSystem.GetLevelResult(l)?.optionalObjectsFound ?? 0;
        }
        
        return new Tuple<int, int>(current, full);
    }
    
    public bool IsGateUnlocked(int index) {
        if (index > 2 || index < 0) {
            return false;
        } 
        
        // The key is "GateUnlocked_" plus the index, for example "GateUnlocked_1". Only whether
        // the key exists is checked.
        bool unlockedByTreasures = PlayerData.HasKey(GateUnlockedSaveString + index);
        bool unlockedByMoney = IAPManager.IsGateBought(index);
        
        Debug.Log($"Gate {(index + 1)} unlocked: Treasures: {unlockedByTreasures}; Money: {unlockedByMoney}");
        return unlockedByTreasures || unlockedByMoney;
    }

    public void UnlockGateWithTreasures(int index) {
        if (index > 2 || index < 0) {
            return;
        } 
        
        // The stored value is empty because only the key's presence is read back.
        PlayerData.SaveString(GateUnlockedSaveString+index, "");
    }
}
