using UnityEngine;

/// <summary>
/// A level light setting: start light colour and colour remap, optionally moving to end values over
/// a duration (level time in ms) along a curve.
/// </summary>
[CreateAssetMenu(menuName = "Lighting/LightSetting")]
public class LightSettingAsset : ScriptableObject, ILightSetting
{
    [SerializeField] private Color lightColor = Color.white;
    [SerializeField] private Vector2 colorRemap = new Vector2(0f, 1f);

    [SerializeField] private bool changesOverTime;
    [SerializeField] private Color endLightColor = Color.white;
    [SerializeField] private Vector2 endColorRemap = new Vector2(0f, 1f);
    [SerializeField, Tooltip("Level time (ms) at which the end values are reached.")]
    private int duration = 60000;
    [SerializeField] private AnimationCurve blendCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

    public Vector2 ColorRemapVector => colorRemap;
    public Color LightColor => lightColor;

    public LightValues EvaluateForTime(float time)
    {
        LightValues start = new LightValues(lightColor, colorRemap);
        if (!changesOverTime || duration <= 0)
        {
            return start;
        }
        float t = Mathf.Clamp01(time / duration);
        if (blendCurve != null && blendCurve.length > 0)
        {
            t = blendCurve.Evaluate(t);
        }
        return LightValues.Lerp(start, new LightValues(endLightColor, endColorRemap), t);
    }
}
