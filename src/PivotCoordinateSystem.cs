/// <summary>
/// Two pivot coordinate choices; Default is 0 and thus the default value.
/// </summary>
public enum PivotCoordinateSystem
{
    Default,
    AsChildOfCanvas
}
