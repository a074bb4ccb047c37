// Serializable float interval [min, max] (see UnityUtils.RandomBetween and IsBetween).
using System;

namespace MiveRix
{
    [Serializable]
    public struct RangeFloat
    {
        public float min;
        public float max;

        public RangeFloat(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }
}
