/*
 * Holds the station, easing curve and millisecond duration of a deposit's move to pickup.
 */
using UnityEngine;

public class PickupSettings : ScriptableObject {
    public StationParameters station;
    public AnimationCurve curve;
    public int moveDuration = 1000;
}
