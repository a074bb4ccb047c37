// Float range; Value draws a random number in it.
using System;

namespace ELRENOR.Core
{
    [Serializable]
    public class MinMaxRange
    {
        public float rangeStart;
        public float rangeEnd;

        public float Value
        {
            get { return UnityEngine.Random.Range(rangeStart, rangeEnd); }
        }
    }
}
