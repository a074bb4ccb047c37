/// <summary>
/// The space a RectTransform position is read or written in.
/// </summary>
public enum CoordinateSystem
{
    IgnoreAnchors,
    IgnoreAnchorsAndPivot,
    IgnoreAnchorsAndPivotNormalized,
    AsChildOfCanvas,
    AsChildOfCanvasNormalized
}
