/*
 * Marks a conveyor waypoint and exposes its world position and its rotator's local rotation.
 */
using ELRENOR;
using UnityEngine;

public class ConveyorPoint : ELRENORMono
{
    public Transform rotator;
    public Quaternion rotatorRotation => rotator.localRotation;
    public Vector3 position => transformCached.position;
}
