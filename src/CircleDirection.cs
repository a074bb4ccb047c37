// Game enum (was missing from the tree): the turning direction a circle gesture asks for.
public enum CircleDirection
{
    ClockWise,
    AntiClockWise
}
