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
        // Turning enforcement off disables the camera; the check below then keeps it disabled
        // unless a correction is needed.
        if (!enforce)
        {
            cam.enabled = false;
        }

        if (NoCorrectionNeeded(out float _))
        {
            return;
        }

        // The camera is only enabled when the screen ratio needs correcting.
        cam.enabled = true;
    }
}
