/*
 * Declares a named inspector property group carrying a height and width, each -1 unless given,
 * plus the group order passed to the base.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class ScrollGroupAttribute : PropertyGroupAttribute
{
    public readonly int Height;
    public readonly int Width;

    public ScrollGroupAttribute(string groupId, int height = -1, int width = -1, int order = 0) : base(groupId, order)
    {
        Height = height;
        Width = width;
    }
}
