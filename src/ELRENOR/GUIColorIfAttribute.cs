// Inspector attribute: the field is tinted with (r, g, b) while the named bool member of its owner is true.
using System;
using UnityEngine;

namespace ELRENOR
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class GUIColorIfAttribute : Attribute
    {
        public readonly string condition;
        public readonly Color color;

        public GUIColorIfAttribute(string condition, float r, float g, float b)
        {
            this.condition = condition;
            color = new Color(r, g, b);
        }
    }
}
