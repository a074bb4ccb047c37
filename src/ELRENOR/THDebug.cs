// Debug helpers of the game scripts.
using System.Collections.Generic;

namespace ELRENOR
{
    public static class THDebug
    {
        // Fisher-Yates shuffle in place, drawn from UnityEngine.Random.
        public static void Shuffle<T>(IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                T tmp = list[i];
                list[i] = list[j];
                list[j] = tmp;
            }
        }
    }
}
