// Limits of a MinMaxRange / MinMaxRangeInt field in the inspector.
using System;
using UnityEngine;

namespace ELRENOR
{
    [AttributeUsage(AttributeTargets.Field)]
    public class MinMaxRangeAttribute : PropertyAttribute
    {
        public readonly float minLimit;
        public readonly float maxLimit;

        public MinMaxRangeAttribute(float minLimit, float maxLimit)
        {
            this.minLimit = minLimit;
            this.maxLimit = maxLimit;
        }
    }
}
