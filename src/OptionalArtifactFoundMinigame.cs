/*
 * Runs the dig-for-treasure minigame. Dragging the mouse digs the ground mask, while particles and
 * looping sound run only when the cursor is inside the sprite area. StartMinigame creates the
 * particle system and the treasure pieces. Each piece is a sprite-fill handler that digs its own
 * points. Once the base class marks the optional found, digging, particles and sound stop.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using ELRENOR;
using Sirenix.OdinInspector;
using MiveRix;
using UnityEngine;

public class OptionalArtifactFoundMinigame : OptionalArtifactMinigameBase<OptionalArtifactFoundMinigamePreset>
{
    [SerializeField]
    private float _digRadius = 0.1f;

    [SerializeField]
    private DigGroundHandler _ground;

    [SerializeField]
    [Required]
    private ParticleSystem _digParticlePrefab;

    [SerializeField]
    private SFX _startDigSfx;
    [SerializeField]
    private SFX _digLoopSfx;

    private bool _didTriggerWin;

    public override bool IsInfinite => true;

    private OptionalArtifactPiceMinigameHandler _optionalsHandler;

    private float _emissionRate;

    private ParticleSystem _digParticleInstance;

    private List<OptionalArtifactPiceMinigameHandler> _allCoins;

    protected override void Update()
    {
        base.Update();

        if (!_optionalFound && MouseIsDragging)
        {
            _ground.DigAtPosition(MouseWorldSpacePosition, _digRadius);

            // No particles or sound on the press frame itself or outside _randomSpriteArea, but
            // the ground is still dug.
            bool shouldDig = !Input.GetMouseButtonDown(0);
            shouldDig &= _randomSpriteArea.Contains(MouseWorldSpacePosition);
            SetEmission(shouldDig ? _emissionRate : 0);

            if (shouldDig)
            {
                TutorialDone();

                // _mouseWasDragging is set at the end of Update, so this branch runs on the first
                // digging frame of a drag. After that, the loop sound restarts whenever it has
                // stopped.
                if (!_mouseWasDragging)
                {
                    SFXSingletonPlayer.StaticPlay(_startDigSfx,
                        ScriptableObjectSingleton<GameParameters>.Instance.miniGameAMG);
                }
                else if (!SFXSingletonPlayer.StaticIsPlaying(_digLoopSfx))
                {
                    SFXSingletonPlayer.StaticPlay(_digLoopSfx,
                        ScriptableObjectSingleton<GameParameters>.Instance.miniGameAMG);
                }
            }
            
            _digParticleInstance.transform.position = MouseWorldSpacePosition;
        }
        else
        {
            // This runs when the player is not dragging or the optional is found. Dragging outside
            // the area does not reach it.
            SFXSingletonPlayer.StaticStop(_digLoopSfx);
        }

        _mouseWasDragging = MouseIsDragging;
    }

    protected override IEnumerator StartMinigame()
    {
        _digParticleInstance = Instantiate(_digParticlePrefab, transform);
        // The authored rate-over-distance becomes the "on" rate; SetEmission switches between that
        // rate and 0.
        _emissionRate = _digParticleInstance.emission.rateOverDistance.constant;
        _optionalsHandler = GetComponentInChildren<OptionalArtifactPiceMinigameHandler>();

        SetupOptional();

        yield return null;
    }

    private void SetEmission(float emission)
    {
        var emmisionModule = _digParticleInstance.emission;
        emmisionModule.rateOverDistance = new ParticleSystem.MinMaxCurve(emission);
    }
    
    private void SetupOptional()
    {
        _optionalsHandler.Setup(_optional.Sprite, 0.1f);

        _allCoins = new List<OptionalArtifactPiceMinigameHandler>() {_optionalsHandler};

        var spawnAmount = UnityUtils.RandomBetween(_optional.SpawnAmount);
        // The loop starts at 1 because the original handler counts as the first piece. An amount
        // of 1 or less keeps only the original.
        for (int i = 1; i < spawnAmount; i++)
        {
            var duplicate = Instantiate(_optionalsHandler,
                _optionalsHandler.transform.position,
                _optionalsHandler.transform.rotation, _optionalsHandler.transform.parent);
            _allCoins.Add(duplicate);
        }

        ShuffleWinBehaviours(0.5f);

        // Setup runs again after the shuffle, because SetupSprite stores uncover points in world
        // space from each handler's transform at that moment.
        foreach (OptionalArtifactPiceMinigameHandler handler in _allCoins)
        {
            handler.Setup(_optional.Sprite, _digRadius);
        }
    }

    protected override List<GameObject> GetObjectsToHighlite()
    {
        return _allCoins.Select(handler => handler.gameObject).ToList();
    }

    private bool _mouseWasDragging;
}
