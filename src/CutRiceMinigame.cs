/*
 * Runs a timed rice-cutting game. It spawns a grid of rice plants, with RowCount rows of three,
 * then walks through the rows one at a time. For each row it pans the camera to the middle plant,
 * enables that row and waits until all three plants report done before going on. A failed cut on
 * any branch calls CutFailed, which takes the preset penalty off the remaining time.
 */
using System.Collections;
using DG.Tweening;
using ELRENOR;
using Sirenix.OdinInspector;
using UnityEngine;
using Random = UnityEngine.Random;

public class CutRiceMinigame : THMinigame<CutRiceMinigamePreset>
{
    public override bool IsInfinite => false;

    /// <summary>
    /// Plants per row. The row loop below also hard-codes indices 0, 1 and 2, so both must change
    /// together.
    /// </summary>
    private const int RicePlantCount = 3;

    [SerializeField] private float _camMoveDuration = 0.1f;
    [SerializeField] private float _delayAfterCut = 0.2f;

    [SerializeField] private float _distanceBetweenPlants = 0.6f;
    [SerializeField] private float _distanceBetweenRows = 4;

    [SerializeField] [Required] private RicePlant _ricePlantPrefab = default;
    [SerializeField] private float _maxPlantHeight = 0.5f;
    public ELRENOR.SFX CuttingSfx => _cuttingSfx;
    [SerializeField] private ELRENOR.SFX _cuttingSfx = default;

    private RicePlant[,] _ricePlants;

    public void CutFailed()
    {
        RemoveTime(Preset.FailTimeHardPenalty);
    }

    protected override IEnumerator StartMinigame()
    {
        SpawnRicePlants();

        for (var rowIndex = 0; rowIndex < Preset.RowCount; rowIndex++)
        {
            // Clears any cut still in progress on every plant, so a press that started on the
            // previous row is not carried over.
            foreach (var ricePlant in _ricePlants)
            {
                ricePlant.CancelCut();
            }

            // Index 1 is the middle of the three plants.
            FocusOnTransform(_ricePlants[rowIndex, 1].transform);
            // Waits exactly as long as the camera tween takes.
            yield return new WaitForSeconds(_camMoveDuration);

            for (var i = 0; i < RicePlantCount; i++)
            {
                // Plants disable themselves in Awake, so only the current row is turned on here.
                _ricePlants[rowIndex, i].enabled = true;
            }

            while (!_ricePlants[rowIndex, 0].IsDone ||
                   !_ricePlants[rowIndex, 1].IsDone ||
                   !_ricePlants[rowIndex, 2].IsDone)
            {
                yield return null;
            }

            yield return new WaitForSeconds(_delayAfterCut);
        }
    }

    private void FocusOnTransform(Transform transform1)
    {
        Camera.transform.DOMoveX(transform1.position.x, _camMoveDuration);
    }

    private void SpawnRicePlants()
    {
        const float minPlantHeight = .2f;

        _ricePlants = new RicePlant[Preset.RowCount, RicePlantCount];

        var randomHeight = minPlantHeight;

        for (var i = 0; i < Preset.RowCount; i++)
        {
            var positionRow = Vector3.right * i * _distanceBetweenRows;

            for (var j = 0; j < RicePlantCount; j++)
            {
                // Random walk: each plant shifts the height by up to plus or minus MaxHeightOffset
                // from the previous one. With offset 0.1 and Random.value 0.75 it rises by 0.05,
                // then it is clamped to 0.._maxPlantHeight.
                randomHeight += Preset.MaxHeightOffset * (Random.value - 0.5f) * 2;
                randomHeight = Mathf.Clamp(randomHeight, 0, _maxPlantHeight);

                var position = positionRow + new Vector3(_distanceBetweenPlants * j, randomHeight, 0.0f);
                _ricePlants[i, j] = Instantiate(_ricePlantPrefab, position, Quaternion.identity,
                    transform).GetComponent<RicePlant>();

                if (i == 0 && j == 0)
                {
                    _tutorialAnimation.transform.position = position;
                }

                _ricePlants[i, j].transform.SetParent(transform);
            }
        }
    }
}
