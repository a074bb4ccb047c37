using UnityEngine;

/// <summary>
/// Settings of a camera shake: delay and duration (ms), amplitude on each axis, frequency and how
/// the amplitude fades over the shake.
/// </summary>
[CreateAssetMenu(menuName = "Parameters/ShakeParameters")]
public class ShakeParameters : ScriptableObject
{
    [Tooltip("Milliseconds before the shake starts.")]
    public int delay;
    [Tooltip("Milliseconds.")]
    public int duration = 500;
    public Vector3 amplitude = new Vector3(0.1f, 0.1f, 0f);
    [Tooltip("Offset changes per second.")]
    public float frequency = 25f;
    [Tooltip("Amplitude factor over the normalized shake time.")]
    public AnimationCurve attenuation = AnimationCurve.Linear(0f, 1f, 1f, 0f);
}
