using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Change the match width or height value to keep the canvas with the correct aspect ratio.
/// </summary>
public class CanvasScalerRatioEnforcer : RatioEnforcer
{
    [SerializeField]
    private float enforcedWidthOrHeight;
    [SerializeField]
    private float freeWidthOrHeight = 1;

    protected override void Enforce(bool enforce)
    {
        lastEnforce = enforce;
        var canvasScaler = GetComponent<CanvasScaler>();
        // freeWidthOrHeight applies when enforcement is off.
        if (!enforce)
        {
            canvasScaler.matchWidthOrHeight = freeWidthOrHeight;
            return;
        }

        if (NoCorrectionNeeded(out float _))
        {
            return;
        }

        // Used only when the screen ratio needs correcting.
        canvasScaler.matchWidthOrHeight = enforcedWidthOrHeight;
    }
}
