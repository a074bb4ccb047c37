/// <summary>
/// Four swipe directions, counter-clockwise from Right, numbered 0 to 3.
/// </summary>
public enum SwipeDirection
{
    Right,
    Up,
    Left,
    Down
}
