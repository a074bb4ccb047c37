/*
 * Five cheat categories, numbered 0 to 4 in the order declared.
 */
namespace ELRENOR
{
    public enum CheatCategory
    {
        Time,
        Global,
        InGame,
        Perf,
        Data
    }
}
