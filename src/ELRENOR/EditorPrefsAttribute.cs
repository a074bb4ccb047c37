// Marks a static debug toggle whose value the editor keeps between sessions.
using System;

namespace ELRENOR
{
    [AttributeUsage(AttributeTargets.Field)]
    public class EditorPrefsAttribute : Attribute
    {
    }
}
