// Index checks on ints.
namespace ELRENOR
{
    public static class IntExtensions
    {
        // True when 0 <= index < upperBoundary.
        public static bool IsInRange(this int index, int upperBoundary)
        {
            return index >= 0 && index < upperBoundary;
        }
    }
}
