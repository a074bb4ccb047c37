// Stand-in for Odin's utility library (Sirenix.Utilities): the string extension the game calls.
namespace Sirenix.Utilities
{
    public static class StringExtensions
    {
        public static bool IsNullOrWhitespace(this string str)
        {
            return string.IsNullOrWhiteSpace(str);
        }
    }
}
