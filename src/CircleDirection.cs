/// <summary>
/// The turning direction a circle gesture asks for.
/// </summary>
public enum CircleDirection
{
    ClockWise,
    AntiClockWise
}
