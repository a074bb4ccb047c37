// String helpers: localization by id, and rich-text <color>/<b> tags for log and cheat messages.
using UnityEngine;

namespace ELRENOR
{
    public static class StringExtensions
    {
        // The text of this localization id in the current language.
        public static string Localize(this string id)
        {
            return Localization.Localize(id);
        }

        public static string InColor(this string text, Color color)
        {
            // Writes #RRGGBBAA: Color.red becomes "#FF0000FF".
            return "<color=#" + ToHex(color.r) + ToHex(color.g) + ToHex(color.b) + ToHex(color.a) + ">" + text + "</color>";
        }

        public static string InColor(this string text, string colorName)
        {
            // colorName is inserted as given, e.g. "red" or "#00FF00".
            return "<color=" + colorName + ">" + text + "</color>";
        }

        public static string InRed(this string text)
        {
            return text.InColor(Color.red);
        }

        public static string InGreen(this string text)
        {
            return text.InColor(Color.green);
        }

        public static string InBlue(this string text)
        {
            return text.InColor(Color.blue);
        }

        public static string InYellow(this string text)
        {
            return text.InColor(Color.yellow);
        }

        public static string InBold(this string text)
        {
            return "<b>" + text + "</b>";
        }

        private static string ToHex(float channel)
        {
            // The channel is clamped to 0..1, then scaled: 0.5 becomes 128, written "80".
            return Mathf.RoundToInt(Mathf.Clamp01(channel) * 255f).ToString("X2");
        }
    }
}
