// Game enum (was missing from the tree): the space a RectTransform position is read or written in.
public enum CoordinateSystem
{
    IgnoreAnchors,
    IgnoreAnchorsAndPivot,
    IgnoreAnchorsAndPivotNormalized,
    AsChildOfCanvas,
    AsChildOfCanvasNormalized
}
