/*
 * Gesture kinds as bit flags; each is a distinct power of two, so several combine with bitwise OR.
 */
using UnityEngine;

[System.Flags]
public enum GestureType
{
    SingleSwipe = 1,
    LoopSwipe = 2,
    SingleCircle = 4,
    LoopCircle = 8,
    GaugeSwipe = 16,
    GaugeCircle = 32,
    GaugeTouch = 64,
}
