/*
 * Seven color channels: RGBA components, then hue, saturation and value, numbered 0 to 6.
 */
namespace UnityEngine.UI.Extensions.ColorPicker
{
    public enum ColorValues
    {
        R,
        G,
        B,
        A,
        Hue,
        Saturation,
        Value
    }
}
