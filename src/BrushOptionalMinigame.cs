/*
 * Runs the optional brushing minigame: while the mouse drags, it digs a circle out of the optional
 * piece's covering and out of the ground at the pointer, and moves a particle instance there. Dust
 * is emitted and the brush sound started only when covering was actually removed, which also marks
 * the tutorial done. StartMinigame must have set up the handler and the particle instance before
 * Update uses them.
 */
using System.Collections;
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;

public class BrushOptionalMinigame : OptionalArtifactMinigameBase<BrushOptionalMinigamePreset>
{
    [SerializeField] private DigGroundHandler _ground;
    [SerializeField] private float _digRadius = 0.2f;
    [SerializeField] private ParticleSystem _particlePrefab;
    private ParticleSystem _particleInstance;
    private OptionalArtifactPiceMinigameHandler _optionalsHandler;

    [SerializeField] private SFX _brush;

    public override bool IsInfinite => true;

    protected override void Update()
    {
        base.Update();

        if (MouseIsDragging)
        {
            bool removedArtifactPadding;
            // The covering dig uses a radius 0.01 larger than the ground dig, e.g. 0.21 against
            // 0.2.
            _optionalsHandler.DigCircle(MouseWorldSpacePosition, _digRadius + 0.01f, out removedArtifactPadding);
            _ground.DigAtPosition(MouseWorldSpacePosition, _digRadius);
            _particleInstance.transform.position = MouseWorldSpacePosition;
            var emission = _particleInstance.emission;
            // Emission stays off on the frame of a fresh press, even when covering was removed.
            emission.enabled = removedArtifactPadding && !Input.GetMouseButtonDown(0);
            if (removedArtifactPadding)
            {
                if (!SFXSingletonPlayer.StaticIsPlaying(_brush))
                {
                    SFXSingletonPlayer.StaticPlay(_brush, ScriptableObjectSingleton<GameParameters>.Instance.miniGameAMG);
                }
                this.TutorialDone();
            }
        }
    }

    protected override IEnumerator StartMinigame()
    {
        _optionalsHandler = GetComponentInChildren<OptionalArtifactPiceMinigameHandler>();
        _optionalsHandler.Setup(_optional.Sprite, 0.1f);
        _particleInstance = Instantiate(_particlePrefab, transform);
        yield return null;
    }

    protected override List<GameObject> GetObjectsToHighlite()
    {
        var objects = new List<GameObject>();
        objects.Add(_optionalsHandler.gameObject);
        return objects;
    }
}
