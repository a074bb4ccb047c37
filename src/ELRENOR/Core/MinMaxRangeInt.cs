// Inclusive int range; Value draws a random number in it.
using System;

namespace ELRENOR.Core
{
    [Serializable]
    public class MinMaxRangeInt
    {
        public int rangeStart;
        public int rangeEnd;

        public int Value
        {
            get { return UnityEngine.Random.Range(rangeStart, rangeEnd + 1); }
        }
    }
}
