// Inspector attribute: the field is shown only while the named bool field of its owner is true;
// hideInInspector hides it instead of only disabling it.
using System;
using UnityEngine;

namespace ELRENOR
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = true)]
    public class ConditionalHideAttribute : PropertyAttribute
    {
        public readonly string conditionalSourceField;
        public readonly bool hideInInspector;

        public ConditionalHideAttribute(string conditionalSourceField, bool hideInInspector = false)
        {
            this.conditionalSourceField = conditionalSourceField;
            this.hideInInspector = hideInInspector;
        }
    }
}
