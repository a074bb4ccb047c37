/*
 * Contract for a minigame exposing its camera, mouse world position, preset and remaining time.
 */
using UnityEngine;

public interface ITHMinigame
{
    Camera Camera
    {
        get;
    }

    Vector3 MouseWorldSpacePosition
    {
        get;
    }

    MiniGamePreset BasePreset { get; }

    float TimeLeftInSeconds
    {
        get;
    }

    void Initialize(MiniGamePreset preset, MiniGame owner, Customer customer);

    /// <summary>
    /// Takes the time to remove as an int in milliseconds, unlike the float seconds of
    /// TimeLeftInSeconds.
    /// </summary>
    void RemoveTime(int milliseconds);
}
