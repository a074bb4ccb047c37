/*
 * State machine for the barren in the printing minigame. It waits until it is ready, can then be
 * picked up and dragged with the mouse, and snaps back when released. Once the minigame is won and
 * the paper starts turning, it goes to Done from any state. IsDone is always true, so it never
 * holds back the win.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

public class PrintingBarren : MinigameWinBehaviourStateMashine<PrintingMinigame, PrintingBarren.BarrenState>
{
    public enum BarrenState
    {
        WaitForPaper,
        WaitForPickup,
        PickedUp,
        Done
    }

    protected override BarrenState InitialState => BarrenState.WaitForPaper;

    public override bool IsDone => true;

    private Vector3 _initialPosition;

    private Collider2D _collider;

    protected override BarrenState GetNextState()
    {
        // This check runs before the switch, so Done is reached from any state.
        if (_minigame.Won && _minigame.PrintingPaper.IsTurning)
        {
            return BarrenState.Done;
        }
        
        switch (State)
        {
            case BarrenState.WaitForPaper:

                if (IsReady)
                {
                    return BarrenState.WaitForPickup;
                }

                break;

            case BarrenState.WaitForPickup:

                if (IsClicked)
                {
                    return BarrenState.PickedUp;
                }

                break;
            
            case BarrenState.PickedUp:

                if (!MouseHeldDown)
                {
                    return BarrenState.WaitForPickup;
                }

                // The barren follows the mouse only while held, and the position is updated from
                // GetNextState.
                transform.position = _minigame.MouseWorldSpacePosition;

                break;

            default:
                throw new ArgumentOutOfRangeException();
            
            case BarrenState.Done:
                return State;
        }

        return State;
    }

    protected override void OnStateChange(BarrenState oldState, BarrenState newState)
    {
        switch (newState)
        {
            case BarrenState.WaitForPaper:
                // _collider and _initialPosition are assigned only when entering WaitForPaper;
                // later states depend on them.
                _collider = GetComponent<Collider2D>();
                _initialPosition = transform.position;
                break;

            case BarrenState.WaitForPickup:
                _collider.enabled = true;
                // Returning from PickedUp snaps the barren home and re-enables the collider that
                // was disabled while it was carried.
                transform.position = _initialPosition;
                break;

            case BarrenState.PickedUp:
                _collider.enabled = false;
                PlaySFX(_minigame.PickupBarrenSfx, false);
                break;

            case BarrenState.Done:
                transform.position = _initialPosition;
                _minigame.TutorialDone();
                break;

            default:
                throw new ArgumentOutOfRangeException(nameof(newState), newState, null);
        }
    }
}
