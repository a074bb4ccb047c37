// Inspector attribute: the field is shown or hidden by the bool result of the named method of its
// owner; break_if_equal selects whether a true result hides (true) or shows it.
using System;
using UnityEngine;

namespace ELRENOR
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = true)]
    public class ConditionalHideFunctionAttribute : PropertyAttribute
    {
        public readonly string method;
        public readonly bool break_if_equal;

        public ConditionalHideFunctionAttribute(string method, bool break_if_equal)
        {
            this.method = method;
            this.break_if_equal = break_if_equal;
        }
    }
}
