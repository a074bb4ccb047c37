using UnityEngine;

/// <summary>
/// Change the camera ratio to only display black bars if the screen ratio is smaller than a camera's aspect ratio
/// </summary>
/// <remarks>
/// This script should be attached to any camera that is part of the <see cref="Camera"/> component
/// </remarks>
public class CameraRectRatioEnforcer : RatioEnforcer
{
    /// <summary>
    /// Enforces a rectangle for the camera's viewport matching the desired ratio
    /// </summary>
    protected override void Enforce(bool enforce)
    {
        lastEnforce = enforce;
        var cam = GetComponent<Camera>();
        if (!enforce)
        {
            cam.rect = new Rect(0, 0, 1, 1);
            return;
        }

        if(NoCorrectionNeeded(out float ratio))
        {
            return;
        }

        // Screen ratio divided by target: a 4:3 screen with a 16:9 target gives 1.333/1.778 =
        // 0.75.
        var rectRatio = (float)Screen.width / Screen.height / ratio;

        // A screen narrower than the target gets full width and reduced height, centred
        // vertically: 0.75 gives y = 0.125.
        if (rectRatio < 1)
        {
            var rect = cam.rect;
            rect.width = 1;
            rect.height = rectRatio;
            rect.x = 0;
            rect.y = (1 - rectRatio) / 2;
            cam.rect = rect;
        }
        else
        {
            // A wider screen gets full height and reduced width: 2.0 gives width 0.5 and x = 0.25.
            var tempRect = 1.0f / rectRatio;
            var rect = cam.rect;
            rect.width = tempRect;
            rect.height = 1;
            rect.x = (1 - tempRect) / 2;
            rect.y = 0;
            cam.rect = rect;
        };
    }
}
