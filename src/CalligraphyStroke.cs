/*
 * Drives one calligraphy stroke as a state machine: it waits until ready, becomes visible, starts
 * painting when clicked, and completes once the pointer's progress along the start-to-end line
 * passes the end. Letting go of the mouse mid-stroke drops back to Ready, so a stroke must be
 * painted in one continuous hold. The sprite is shown only while Ready or being painted.
 */
using System;
using ELRENOR;
using Sirenix.OdinInspector;
using UnityEngine;

public class CalligraphyStroke :  MinigameWinBehaviourStateMashine<CalligraphyMinigame, CalligraphyStroke.StrokeState>
{
    public enum StrokeState {
        Wait = 0,
		Ready = 1,
		BeingPainted = 2,
		Done = 3,
    }

    [SerializeField, Required]
    private Transform _startPoint;
    [SerializeField, Required]
    private Transform _endPoint;

    protected override StrokeState InitialState => StrokeState.Wait;

    public override bool IsDone => State == StrokeState.Done;
  

    private void OnDrawGizmos()
    {
        Gizmos.DrawLine(_startPoint.position, _endPoint.position);
    }

    protected override StrokeState GetNextState()
    {
        switch (State) {
            case StrokeState.Wait:
                return IsReady ? StrokeState.Ready : State;
            case StrokeState.Ready:
                return IsClicked ? StrokeState.BeingPainted : State;
            case StrokeState.BeingPainted:
                if (!MouseHeldDown)
                    return StrokeState.Ready;
                // Progress is checked only while held; for a line from (0,0) to (2,0), a pointer
                // at (2.2,1) projects to 1.1 and finishes the stroke.
                return DoPainProgress() > 1 ? StrokeState.Done : State;
            case StrokeState.Done:
                return State;
            default:
                return State;
        }
    }

    protected override void OnStateChange(StrokeState oldState, StrokeState newState)
    {
        switch (newState)
        {
            case StrokeState.Wait:
                SpriteRenderer.enabled = false;
                break;
            case StrokeState.Ready:
                SpriteRenderer.enabled = true;
                break;
            case StrokeState.BeingPainted:
                break;
            case StrokeState.Done:
                SpriteRenderer.enabled = false;
                break;
            default:
                throw new ArgumentOutOfRangeException(newState.GetType().Name, newState, null);
        }
    }

    private float DoPainProgress()
    {
        Vector3 pen = _minigame.MouseWorldSpacePosition - _startPoint.position;
		Vector3 stick = _endPoint.position - _startPoint.position;
		float length = Vector3.Distance(_startPoint.position, _endPoint.position);
		// Projects the pointer offset onto the stroke direction and divides by length squared,
		// giving 0 at the start point and 1 at the end; distance beside the line does not count.
		float progress = Vector3.Dot(stick, pen) / length / length;

		print(progress);
		return progress;
    }

}
