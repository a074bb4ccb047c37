using UnityEngine;

/// <summary>
/// The light applied to the scene: a light colour and the colour remap range, which the render
/// passes push to the shaders; values add up with weights for blending.
/// </summary>
public struct LightValues
{
    public Color LightColor;
    public Vector4 ColorRemapRange;

    public LightValues(Color lightColor, Vector2 colorRemap)
    {
        LightColor = lightColor;
        ColorRemapRange = new Vector4(colorRemap.x, colorRemap.y, 0f, 0f);
    }

    public static LightValues Neutral => new LightValues(Color.white, new Vector2(0f, 1f));

    public static LightValues Zero => new LightValues(Color.clear, Vector2.zero);

    // Adds the setting evaluated at the current level time, scaled by weight.
    public void Add(LightSettingAsset setting, float weight)
    {
        if (setting == null)
        {
            return;
        }
        LightValues values = setting.EvaluateForTime(LevelScheduler.levelTime);
        LightColor += values.LightColor * weight;
        ColorRemapRange += values.ColorRemapRange * weight;
    }

    public static LightValues Lerp(LightValues a, LightValues b, float t)
    {
        LightValues result;
        result.LightColor = Color.Lerp(a.LightColor, b.LightColor, t);
        result.ColorRemapRange = Vector4.Lerp(a.ColorRemapRange, b.ColorRemapRange, t);
        return result;
    }
}
