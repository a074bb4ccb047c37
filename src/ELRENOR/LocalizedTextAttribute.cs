// Marks a string field that holds a localization id (see Localization.Localize).
using System;
using UnityEngine;

namespace ELRENOR
{
    [AttributeUsage(AttributeTargets.Field)]
    public class LocalizedTextAttribute : PropertyAttribute
    {
    }
}
