/*
 * Two inspector-edited ScriptableObject assets hold character data: one carries the animator
 * controller for a body layout, and the other groups tuning values for mouth movement,
 * facial-expression blending and eye blinks, with no logic of its own.
 */
using ELRENOR;

using UnityEngine;

/// <summary>
/// Asset containing resources related to character body layout and animation
/// </summary>
public class CharacterBodyType : ScriptableObject
{
    [SerializeField]
    public RuntimeAnimatorController animationController;
}

/// <summary>
/// Convenience class to hold character related parameter values
/// </summary>
public class CharacterParameters : ScriptableObject
{
    [Header("Mouth Movement Parameters")]
    [SerializeField]
    public AnimationCurve mouthOpenAnimationCurve;

    [Header("Facial Expression")]
    [SerializeField]
    public int facialExpressionBlendDuration = 100;  // in ms

    /// <summary>
    /// Defaults to a range of 2000 to 5000, inside the 0 to 20000 bounds set by MinMaxRange.
    /// </summary>
    [Header("Eyes Blink Parameters")]
    [Space(6)]
    [Tooltip("in miliseconds.")]
    [MinMaxRange(0, 20000)]
    [SerializeField]
    public ELRENOR.Core.MinMaxRangeInt eyeBlinkFrequency = new ELRENOR.Core.MinMaxRangeInt() { rangeStart = 2000, rangeEnd = 5000 };
    [Tooltip("in miliseconds.")]
    [MinMaxRange(1, 2000)]
    [SerializeField]
    public ELRENOR.Core.MinMaxRangeInt eyeBlinkDuration = new ELRENOR.Core.MinMaxRangeInt() { rangeStart = 80, rangeEnd = 200 };
    /// <summary>
    /// With the default 0.3, a 100 ms blink would spend 30 ms closing and 70 ms reopening.
    /// </summary>
    [Tooltip("X percent of a blink will be dedicated to closing the eyes, the rest will be dedicated to re-openning them.")]
    [Range(0.1f, 0.9f)]
    [SerializeField]
    public float eyeClosingPercentage = 0.3f;

    [SerializeField]
    public float mouthMouvementSpeed = 3;
}
