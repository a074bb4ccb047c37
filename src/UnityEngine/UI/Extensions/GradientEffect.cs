/*
 * Two enums: a gradient scope, global or local, and four gradient directions.
 */
namespace UnityEngine.UI.Extensions
{
    public enum GradientMode
    {
        Global,
        Local
    }

    public enum GradientDir
    {
        Vertical,
        Horizontal,
        DiagonalLeftToRight,
        DiagonalRightToLeft
    }
}
