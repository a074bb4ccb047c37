/*
 * Tuning for the rice-cutting game: row count, time removed per failed cut, and the largest height
 * step between neighbouring plants.
 */
using UnityEngine;

public class CutRiceMinigamePreset : MiniGamePreset
{
    public int FailTimeHardPenalty => _failTimeHardPenalty;
    [SerializeField] private int _rowCount = 2;
    public int RowCount => _rowCount;
    [SerializeField] private int _failTimeHardPenalty = 2000;
    public float MaxHeightOffset => _maxPlantHeightDifference;
    [SerializeField] private float _maxPlantHeightDifference = 0.1f;
}
