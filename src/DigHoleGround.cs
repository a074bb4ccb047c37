/*
 * Lowers a block of ground as artifact pieces are found. Height 1 sits at the top position and
 * height 0 sits _maxDepth below it. In edit mode Update previews _previewHeight. In play mode,
 * loading a level sets the height from that level's stored result, and finishing a level tweens to
 * the height from the current score. Listed objects are parented to this transform so they move
 * with it, and their Pointable hitboxes are refreshed on every height change.
 */
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using DG.Tweening;
using ELRENOR;
using DG.Tweening.Core;
using MiveRix;
using UnityEngine;

[ExecuteInEditMode]
public class DigHoleGround : MonoBehaviour
{
    [SerializeField]
    Vector2 _topPosition;

    [SerializeField]
    float _maxDepth;

    [SerializeField]
    [Range(0f, 1f)]
    float _previewHeight;

    [SerializeField]
    private List<GameObject> _objects;

    float _currentHeight;
    private List<Pointable> _pointables;

    void Awake()
    {
        // Starts fully up; this value is also the tween's starting point.
        _currentHeight = 1f;

        // Edit mode skips reparenting and collecting pointables, and UpdateHeight then skips the
        // hitbox refresh.
        if (Application.isPlaying)
        {
            _pointables = new List<Pointable>();

            foreach (var o in _objects)
            {
                o.transform.SetParent(this.transform);

                foreach (Pointable pointable in o.GetComponentsInChildren<Pointable>())
                {
                    _pointables.Add(pointable);
                }
            }
        }
    }

    void Start()
    {
        using (GameEventSystem.Context(this))
        {
            GameEventSystem.Events.levelFinished.AddListener(MoveDown);
            GameEventSystem.Events.levelLoaded.AddListener(OnLevelLoaded);
        }
    }

    void Update()
    {
        if (!Application.isPlaying)
        {
            UpdateHeight(_previewHeight);
        }
    }

    void OnLevelLoaded(LevelComposition arg0)
    {
        var levelResult = ScoreSystem.GetLevelResult(arg0.balancing);
        var artifactPiecesFound = levelResult == null ? 0 : levelResult.artifactPiecesFound;
        // Height falls linearly and reaches 0 one piece before ArtifactPiecesToFind: with 5 to
        // find and 2 found, 1 - 2/4 = 0.5. With no stored result the count is 0, which gives
        // height 1.
        var height = 1f - ((float)artifactPiecesFound / (float)(arg0.balancing.digFindConfig.ArtifactPiecesToFind - 1));

        UpdateHeight(height);
    }

    void MoveDown()
    {
        // Uses the same formula as OnLevelLoaded, fed by the live score and the current level.
        var newHeight = 1f - ((float)ELRENOR.Singleton<ScoreSystem>.Instance.ArtifactPiecesFound / (float)(ELRENOR.Singleton<LevelScheduler>.Instance.CurrentLevel.digFindConfig.ArtifactPiecesToFind - 1));
        TweenToNewHeight(newHeight);
    }

    void TweenToNewHeight(float newHeight)
    {
        // Tweens from the current height to the new one over one second, calling UpdateHeight on
        // each step.
        DOTween.To(() => _currentHeight, UpdateHeight, newHeight, 1f);
    }

    void UpdateHeight(float height)
    {
        // Clamping keeps counts past the last step at full depth and never lifts the block above
        // its top position.
        height = Mathf.Clamp(height, 0f, 1f);
        _currentHeight = height;

        // Resets to the top position while keeping z, then moves down; a depth of 4 at height 0.5
        // lands 2 units below the top.
        transform.position = ((Vector3)_topPosition).WithZ(transform.position.z);
        transform.position += Vector3.down * _maxDepth * (1f - _currentHeight);

        if (Application.isPlaying)
        {
            foreach (Pointable pointable in _pointables)
            {
                pointable.RefreshHitbox(pointable.transform.position);
            }
        }
    }
}
