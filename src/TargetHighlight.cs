/*
 * Circle marker whose scale and alpha follow a progress value from 0 to 1.
 */
using MiveRix;
using UnityEngine;

public class TargetHighlight : MinigameBehaviour<OptionalArtifactMeasurementTapeMinigame>
{
    [SerializeField] private SpriteRenderer _circleRenderer;

    [SerializeField] private float _startSize;

    [SerializeField] private float _endSize;

    public void DoNormalizedProgress(float progress)
    {
        // Lerp clamps progress to 0..1, so scale runs from _startSize to _endSize.
        _circleRenderer.transform.localScale = Vector3.one * Mathf.Lerp(_startSize, _endSize, progress);
        // Alpha is twice the progress: 0.25 gives 0.5, and 0.5 gives 1.
        _circleRenderer.color                = Color.white.WithA( progress *2);
    }
}
