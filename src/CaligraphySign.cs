/*
 * Reveals a calligraphy stroke as the player traces it. SetupSprite seeds points to uncover from
 * the stroke sprite, and each LateUpdate digs them with the pen circle while the sign is ready. A
 * stroke counts as finished only when the mouse is lifted with no points left. Setup must run
 * before Start, because Start reads the sprite that Setup assigns.
 */
using System.Linq;
using ELRENOR;
using UnityEngine;

public class CaligraphySign : SpriteFillMinigameHandler
{
    private CalligraphyMinigame _calligraphyMinigame;

    private SpriteRenderer _outlinesRenderer;

    private bool _wasReadyLastFrame;

    public override bool IsDone => _isDone;

    private bool _isDone;

    private float _tollerance;

    private bool _dugSomething;

    private void Start()
    {
        SetupSprite(_spriteRenderer.sprite);
        // Each sign gets its own material copy, so setting _DigMask does not change other signs
        // that share the asset.
        _spriteRenderer.material = Instantiate(_spriteRenderer.material);
        _spriteRenderer.enabled = false;

        _calligraphyMinigame = _minigame as CalligraphyMinigame;
    }

    private void LateUpdate()
    {
        if (IsReady && !IsDone)
        {
            // The flag is never reset, so the shared ground mask is wiped only on this sign's
            // first ready frame.
            if (!_wasReadyLastFrame)
            {
                _wasReadyLastFrame = true;
                _calligraphyMinigame.Ground.Clear();
            }

            _spriteRenderer.enabled = true;
            _outlinesRenderer.enabled = true;

            if (MouseHeldDown)
            {
                // Tolerance widens the pen: PenRadius 0.05 plus tolerance 0.02 removes points
                // closer than 0.07. The stroke sound plays once per press, on the first dig that
                // removes a point.
                if (DigCircle(_minigame.MouseWorldSpacePosition, _calligraphyMinigame.PenRadius + _tollerance) &&
                    !_dugSomething)
                {
                    _dugSomething = true;
                    SFXSingletonPlayer.StaticPlay(_calligraphyMinigame.Stroke,
                        ScriptableObjectSingleton<GameParameters>.Instance.miniGameAMG);
                }
            }
            else
            {
                _dugSomething = false;

                // Completion is checked only on release, so a stroke finished mid-drag counts once
                // the mouse is lifted.
                if (base.IsDone)
                {
                    _isDone = true;
                }
            }

            _spriteRenderer.material.SetTexture("_DigMask", _calligraphyMinigame.Ground.FrontBuffer);
        }
        else
        {
            _outlinesRenderer.enabled = false;
            _spriteRenderer.material.SetTexture("_DigMask", null);
        }
    }

    public void Setup(Sprite strokeSprite, Sprite outlineSprite, int depth, float tollerance)
    {
        _tollerance = tollerance;
        _spriteRenderer.sprite = strokeSprite;
        _spriteRenderer.sortingOrder = depth;

        // The first SpriteRenderer on this object or its children that is not the stroke renderer;
        // First throws if there is none.
        _outlinesRenderer =
            GetComponentsInChildren<SpriteRenderer>()
                .First(spriteRenderer => spriteRenderer != _spriteRenderer);
        _outlinesRenderer.sprite = outlineSprite;
        _outlinesRenderer.sortingOrder = depth;
    }
}
