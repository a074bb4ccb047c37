/*
 * Inspector attribute holding a label, an icon and a flag for showing the forward direction on
 * anchor points.
 */
using UnityEngine;

public class AnchorPointAttribute : PropertyAttribute
{
    public string label;
    public string icon;
    public bool showForward = true;
}
