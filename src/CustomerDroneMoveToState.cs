/*
 * Move state for a customer that flies in a straight line rather than along a path. InitPath
 * targets the destination's nearest character point and turns toward it. Update then steps the
 * transform toward that point at the character's speed each frame until it arrives.
 */
using UnityEngine;
using ELRENOR;
using MiveRix;

public class CustomerDroneMoveToState : CustomerMoveToState {
    protected override void InitPath() {
        var sPos = contextTransform.position;

        var destination = this.myParam._destination;
        var approachPoint = destination.GetNearestCharacterPoint(_context);

        // Without an approach point, the end is the current position, so the check below finishes
        // the move at once.
        endPosition = approachPoint == null ? sPos : approachPoint.WorldPosition;
        
        Debug.Log($"Init move to {destination.name} at {endPosition}");
        
        lookAtDirectionAtEnd =
            approachPoint == null ? new Vector3(0, 0, -1) : approachPoint.WorldDirection;

        _context.SetLookAt(endPosition, instantLookAt: false);
        
        if (sPos == endPosition) {
            Finished();
        }
    }

    public override void update(float deltaTime) {
        // While delayedArrived is set, Arrived is held back as long as the level scheduler plays a
        // cinematic; it is then called once and the flag is cleared.
        if (delayedArrived) {
            if (ELRENOR.Singleton<LevelScheduler>.Instance.IsPlayingCinematic())
                return;
            
            Arrived();
            delayedArrived = false;
            return;
        }

        if (deltaTime <= 0) {
            return;
        }

        if (contextTransform.position == endPosition) {
            Finished();
            return;
        }

        // MoveTowards never overshoots, so the position reaches endPosition exactly and the
        // equality check above can finish. Example: speed 2 and deltaTime 0.5 move at most 1 unit
        // this frame.
        var nextPosition =
            Vector3.MoveTowards(contextTransform.position, endPosition, _context.Speed * deltaTime);

        contextTransform.position = nextPosition;
    }
}
