/*
 * Serializable set of inspector-edited settings for one gesture: its type, direction, repeat
 * count, gauge curve, tolerance and hero animation. The gestureType field is tested against bit
 * masks built from combined GestureType flags. The resulting IsLoop, IsCircle, IsSwipe and IsGauge
 * properties are referenced by name from the Odin ShowIf attributes, so only the fields relevant
 * to the chosen type are shown.
 */
using System;
using UnityEngine;

[Serializable]
public class GestureParameters
{
    /// <summary>
    /// Each mask ORs the members of one gesture family, so a type listed in two masks, such as
    /// GaugeCircle, passes both tests and shows both field groups.
    /// </summary>
    private const GestureType Loop = GestureType.LoopSwipe | GestureType.LoopCircle;
    private const GestureType Circle = GestureType.SingleCircle | GestureType.LoopCircle | GestureType.GaugeCircle;
    private const GestureType Swipe = GestureType.SingleSwipe | GestureType.LoopSwipe | GestureType.GaugeSwipe;
    private const GestureType Gauge = GestureType.GaugeSwipe | GestureType.GaugeCircle | GestureType.GaugeTouch;

    /// <summary>
    /// Integer copies of the masks let the properties test gestureType with a plain int AND.
    /// </summary>
    private const int LoopInt = (int)Loop;
    private const int CircleInt = (int)Circle;
    private const int SwipeInt = (int)Swipe;
    private const int GaugeInt = (int)Gauge;

    public GestureType gestureType = GestureType.SingleSwipe;

    public bool IsLoop => ((int)gestureType & LoopInt) != 0;
    
    /// <summary>
    /// ShowIf names the IsCircle property below as a string, so renaming that property breaks this
    /// link.
    /// </summary>
    [Sirenix.OdinInspector.ShowIfAttribute("IsCircle")]
    public CircleDirection circleDirection;
    
    [Sirenix.OdinInspector.ShowIfAttribute("IsLoop")]
    [Range(1, 10)]
    public int repeatCount = 1;

    [Sirenix.OdinInspector.ShowIfAttribute("IsCircle")]
    [Sirenix.OdinInspector.WrapAttribute(0, 359)]
    [Range(0, 359)]
    public int startAngle = 0;

    [Sirenix.OdinInspector.ShowIfAttribute("IsSwipe")]
    public SwipeDirection swipeDirection;

    [Sirenix.OdinInspector.ShowIfAttribute("IsGauge")]
    public AnimationCurve increaseCurve;


    [Sirenix.OdinInspector.ShowIfAttribute("IsGauge")]
    public float decreaseSpeed = 0.5f;

    [Range(0.1f, 1f)]
    public float gameTolerance = 0.8f;

    public AnimationClip heroAnimation;
    public enum AnimationProgressType
    {
        Global,
        Local,
        Time,
    }
    public AnimationProgressType animationProgress;

    [Range(0, 1)]
    public float animationOffset;
    [Range(0, 1)]
    public float animationLength = 1f;

    public TimedAnimation animationAfterGesture;

    public bool autoFinishWhenStuck = false;

    public int delayAfter = 0;

    public bool IsCircle => ((int)gestureType & CircleInt) != 0;

    public bool IsSwipe => ((int)gestureType & SwipeInt) != 0;

    public bool IsGauge => ((int)gestureType & GaugeInt) != 0;

    /// <summary>
    /// Unlike the other tests, this one checks the single GaugeTouch flag directly rather than an
    /// int mask.
    /// </summary>
    public bool IsTouch => (gestureType & GestureType.GaugeTouch) != 0;
}
