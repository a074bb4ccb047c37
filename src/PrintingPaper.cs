/*
 * State machine for the paper in the printing minigame. The player drags the paper onto
 * _targetPosition. Releasing it early snaps it back, and arriving within the threshold locks it in
 * place and advances the tutorial. After the minigame is won, the paper waits _beforeTurnDelay and
 * then turns on a pivot. IsTurning tells the barren to finish.
 */
using System;
using DG.Tweening;
using Sirenix.OdinInspector;
using MiveRix;
using UnityEngine;

public class PrintingPaper : MinigameWinBehaviourStateMashine<PrintingMinigame, PrintingPaper.PaperState>
{
    public enum PaperState
    {
        WaitForPickup,
        PickedUp,
        Done,
        TurningPage
    }

    [SerializeField]
    [Required]
    private Transform _targetPosition;

    [SerializeField]
    [Required]
    private Transform _turnPivot;

    [SerializeField]
    private float _distanceThreshold = 0.1f;

    [SerializeField]
    [Required]
    private SpriteRenderer _textRenderer;

    [SerializeField]
    private float _beforeTurnDelay;
    
    [SerializeField]
    private float _turnDuration = 1;

    private static readonly int Step2 = Animator.StringToHash("Step2");

    private Vector3 _initialPosition;

    protected override PaperState InitialState => PaperState.WaitForPickup;

    /// <summary>
    /// This relies on the enum order: only Done and TurningPage count as done.
    /// </summary>
    public override bool IsDone => State >= PaperState.Done;

    public bool IsTurning { get; private set; }

    protected override void Awake()
    {
        base.Awake();

        _initialPosition = transform.position;
    }

    protected override PaperState GetNextState()
    {
        switch (State)
        {
            case PaperState.WaitForPickup:

                if (IsClicked)
                {
                    return PaperState.PickedUp;
                }

                break;

            case PaperState.PickedUp:

                if (!MouseHeldDown)
                {
                    return PaperState.WaitForPickup;
                }

                transform.position = _minigame.MouseWorldSpacePosition;

                // The paper locks once it is closer than the threshold: at 0.1, a distance of 0.08
                // counts and 0.12 does not.
                if (Vector3.Distance(transform.position, _targetPosition.position) < _distanceThreshold)
                {
                    return PaperState.Done;
                }

                break;
            case PaperState.Done:
                if (_minigame.Won)
                {
                    return PaperState.TurningPage;
                }

                break;

            default:
                throw new ArgumentOutOfRangeException();

            case PaperState.TurningPage:
                return State;
        }

        return State;
    }

    protected override void OnStateChange(PaperState oldState, PaperState newState)
    {
        switch (newState)
        {
            case PaperState.WaitForPickup:
                transform.position = _initialPosition;
                break;

            case PaperState.PickedUp:
                PlaySFX(_minigame.PickupPaperSfx, false);
                break;

            case PaperState.Done:
                transform.position = _targetPosition.position;
                _minigame.TutorialAnimation.SetTrigger(Step2);
                break;

            case PaperState.TurningPage:
                this.DelayExec(_beforeTurnDelay, () => { DoTurning(); });
                break;

            default:
                throw new ArgumentOutOfRangeException(nameof(newState), newState, null);
        }
    }

    void DoTurning()
    {
        IsTurning = true;
        // Reparenting makes the paper rotate with the pivot.
        transform.parent = _turnPivot;
        _turnPivot.transform.DORotate(new Vector3(0, -179.9999f, 0), _turnDuration);
        _textRenderer.maskInteraction = SpriteMaskInteraction.None;

        // Unity reads euler angles in 0..360, so turning towards -180 drops y from 360 towards
        // 180. The text changes once y falls below 270, which means past -90 degrees.
        this.DelayUntil(() => _turnPivot.transform.eulerAngles.y < 270 && _turnPivot.transform.eulerAngles.y > 180,
            () =>
            {
                _textRenderer.color = Color.white;
                _textRenderer.flipX = true;
            });
    }
}
