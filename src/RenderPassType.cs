/*
 * Render pass bit flags; distinct powers of two combine, e.g. Clear|Forward equals 5.
 */
using UnityEngine;

[System.Flags]
public enum RenderPassType
{
    Clear = 1,
    LightSetup = 2,
    Forward = 4,
    Reflections = 8,
    AreaLight = 16,
    PastLevelTransition = 32,
    Screenshot = 64,
    WaterReflection = 128
}
