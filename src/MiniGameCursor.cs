/*
 * Serializable cursor that moves a Transform toward a target point at a fixed speed, keeping the
 * transform's own z. Init seeds the target with the current position, so the first Update does not
 * move the cursor. SetTargetPosition changes the goal and Update advances toward it each tick.
 * SetDirectPosition jumps without touching the target, so the next Update moves the cursor back
 * toward the old target. Because this is a struct, calls on a copy do not update the stored
 * target.
 */
using UnityEngine;

[System.Serializable]
public struct MiniGameCursor
{
    [SerializeField]
    private Transform transform;
    [SerializeField]
    private float speed;

    private Vector3 target;

    public void Init()
    {
        if (!transform)
        {
            return;
        }

        target = transform.position;
    }

    public void SetTargetPosition(Vector3 position)
    {
        target = position;
        target.z = transform.position.z;
    }

    public void Update(float deltaTime)
    {
        if (!transform)
        {
            return;
        }

        Vector3 pos = transform.position;

        Vector3 direction = target - pos;
        float targetDist = direction.magnitude;

        if (targetDist < 0.01f) //Consider the target reached if close enough
            return;

        direction = direction / targetDist;

        // Example: speed 2 and deltaTime 0.5 give a step of 1; at a distance of 0.6 that step
        // overshoots, so the cursor snaps onto the target.
        float move = speed * deltaTime;

        //Use tick times speed. If it brings the cursor past the target, snap to it
        if (move > targetDist)
        {
            transform.position = target;
            return;
        }

        transform.position = pos + direction * move;
    }

    public void SetDirectPosition(Vector3 point)
    {
        point.z = transform.position.z;
        transform.position = point;
    }
}
