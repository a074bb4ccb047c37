/*
 * Tracks the points a sprite must have uncovered. It uses the sprite mesh vertices and 100 random
 * interior points, stored in world space with z at 0. Digging removes every point strictly inside
 * a circle. Moves are split into steps of MaxCircleMoveDelta, so a fast drag still sweeps a
 * continuous path. IsDone is true once no points remain.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using MiveRix;
using UnityEngine;

public class SpriteFillMinigameHandler : MinigameWinBehaviour<ITHMinigame>
{
    private const float MaxCircleMoveDelta = 0.05f;

    [SerializeField]
    [Required]
    protected SpriteRenderer _spriteRenderer;

    private List<Vector3> _verticesToUncover = new List<Vector3>();

    private Vector3? _lastPosition;

    public override bool IsDone => _verticesToUncover.Count == 0;

    private void OnDrawGizmosSelected()
    {
        if (_verticesToUncover != null)
        {
            foreach (Vector3 position in _verticesToUncover)
            {
                Gizmos.DrawCube(position, Vector3.one * 0.01f);
            }
        }
    }

    public bool DigCircle(Vector3 position, float radius)
    {
        DigCircle(position, radius, out bool digSomthing);
        return digSomthing;
    }

    public void DigCircle(Vector3 position, float radius, out bool removedSomething)
    {
        removedSomething = false;
        // _lastPosition is never cleared here, so each call sweeps from wherever the previous call
        // ended.
        if (_lastPosition != null)
        {
            while (_lastPosition != position)
            {
                _lastPosition = Vector3.MoveTowards(_lastPosition.Value, position, MaxCircleMoveDelta);
                InternalDig(_lastPosition.Value, radius, out bool internalDigSomething);
                removedSomething |= internalDigSomething;
            }
        }
        else
        {
            InternalDig(position, radius, out removedSomething);
        }

        _lastPosition = position;
    }

    public void InternalDig(Vector3 circlePosition, float radius, out bool digRemovedSomething)
    {
        digRemovedSomething = false;
        
        for (int i = 0; i < _verticesToUncover.Count; i++)
        {
            var vertexPosition = _verticesToUncover[i];

            if (Vector3.Distance(vertexPosition, circlePosition.WithZ(0)) < radius)
            {
                _verticesToUncover.RemoveAt(i);
                // Stepping back after RemoveAt keeps the element that shifted into slot i from
                // being skipped.
                i--;

                digRemovedSomething = true;
            }
        }
    }

    protected void SetupSprite(Sprite sprite)
    {
        _spriteRenderer.sprite = sprite;

        _verticesToUncover = new List<Vector3>();

        for (int i = 0; i < sprite.vertices.Length; i++)
        {
            // Points are fixed in world space here, so they do not follow the transform if it
            // moves after setup.
            _verticesToUncover.Add(transform.TransformPoint(sprite.vertices[i]).WithZ(0));
        }

        for (int i = 0; i < 100; i++)
        {
            // This picks a random triangle, excluding the last three. With 30 indices, that is 10
            // triangles and t is one of 0, 3, ..., 18.
            var t = (Random.Range(0, Mathf.FloorToInt(sprite.triangles.Length/3) - 3))*3;

            var positions = new Vector3[3];

            for (int j = 0; j < 3; j++)
            {
                var vertexIndex = sprite.triangles[j + t];
                positions[j] = sprite.vertices[vertexIndex % sprite.vertices.Length];
            }

            var lower = Vector3.Lerp(positions[0], positions[1], Random.value);
            var upper = Vector3.Lerp(positions[1], positions[2], Random.value);
            // Blending a point on edge 0-1 with a point on edge 1-2 always gives a point inside
            // the triangle.
            var pos = Vector3.Lerp(lower, upper, Random.value);

            _verticesToUncover.Add(transform.TransformPoint(pos).WithZ(0));
        }


    }
}
