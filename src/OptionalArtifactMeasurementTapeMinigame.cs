/*
 * Measuring-tape minigame for an optional artifact. On start it shows the artifact sprite and
 * takes its horizontal extremes in world space as the start and end points. It passes these to the
 * tape slider together with a height just below the sprite's bounds. It also exposes the tape's
 * sound effects and highlights the artifact renderer.
 */
using System.Collections;
using System.Collections.Generic;
using ELRENOR;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;

public class OptionalArtifactMeasurementTapeMinigame : OptionalArtifactMinigameBase<OptionalArtifactMeasurementTapePreset>
{
    [SerializeField, Required] private SpriteRenderer          _optionalArtifactRenderer;
    [SerializeField, Required] private MeasurementTapeSlider   _tape;
    
    [SerializeField] private SFX _pickupTape;
    [SerializeField] private SFX _placeTape;
    [SerializeField] private SFX _finishedMeasure;

    
    public override bool IsInfinite => true;

    public SFX PickupTape => _pickupTape;

    public SFX PlaceTape => _placeTape;

    public SFX FinishedMeasure => _finishedMeasure;

    protected override IEnumerator StartMinigame()
    {
        _optionalArtifactRenderer.sprite = _optional.Sprite;
        GetStartAndEndPoint(out var start, out var end);
        // The height is 0.05 below the bottom of the sprite's bounds.
        _tape.Setup(start,end, _optionalArtifactRenderer.bounds.min.y - .05f);
        yield return null;
    }

    private void GetStartAndEndPoint(out Vector3 start, out Vector3 end)
    {
        // Both points begin at the origin. The loop keeps the lowest x seen for start and the
        // highest for end; for example, vertices at x -1, 0.5 and 2 give start x -1 and end x 2.
        start = Vector3.zero;
        end = Vector3.zero;
        var matrix = _optionalArtifactRenderer.localToWorldMatrix;
        foreach (Vector2 vertex in _optionalArtifactRenderer.sprite.vertices)
        {
            // Sprite vertices are in the sprite's local space, so the renderer's local-to-world
            // matrix turns them into world positions.
            var worldPoint = matrix.MultiplyPoint(vertex);
            if(start.x>worldPoint.x)
                start = worldPoint;
            if(end.x<worldPoint.x)
                end = worldPoint;
        }
        // Depth is zeroed so the slider's distance and angle tests ignore z.
        start.z = 0;
        end.z = 0;
    }

    protected override List<GameObject> GetObjectsToHighlite()
    {
        var result = new List<GameObject>();
        result.Add(_optionalArtifactRenderer.gameObject);        
        return result;
    }
}
