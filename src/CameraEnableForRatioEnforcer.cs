using UnityEngine;

/// <remarks>
/// This script should be attached to any camera that is part of the <see cref="Camera"/> component
/// </remarks>
public class CameraEnableForRatioEnforcer : RatioEnforcer
{
    /// <summary>
    /// Disables or enables the camera reference
    /// </summary>
    protected override void Enforce(bool enforce)
    {
        lastEnforce = enforce;
        var cam = GetComponent<Camera>();
        // Turning enforcement off disables the camera.
        if (!enforce)
        {
            cam.enabled = false;
            return;
        }

        if (NoCorrectionNeeded(out float _))
        {
            return;
        }

        // The camera is only enabled when the screen ratio needs correcting.
        cam.enabled = true;
    }
}
