/*
 * Three Bezier point modes, Free, Aligned and Mirrored; Free is the default.
 */
using UnityEngine;

namespace SylaZo.Scripts.UI.MapSplines
{
    public enum BezierPointMode
    {
        Free,
        Aligned,
        Mirrored
    }
}
