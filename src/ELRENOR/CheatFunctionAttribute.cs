// Marks a static method as a cheat of the cheat menu (collected by BaseCheatManager). CustomMenuDisplay
// is the menu label, or the name of a static string method of the same class that returns it.
using System;

namespace ELRENOR
{
    [AttributeUsage(AttributeTargets.Method)]
    public class CheatFunctionAttribute : Attribute
    {
        public readonly CheatCategory category;
        public readonly bool autoCompleteUsingProperty;
        public string CustomMenuDisplay { get; set; }

        public CheatFunctionAttribute(CheatCategory category = CheatCategory.Global, bool autoCompleteUsingProperty = false)
        {
            this.category = category;
            this.autoCompleteUsingProperty = autoCompleteUsingProperty;
        }
    }
}
