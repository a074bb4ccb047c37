/*
 * Plain struct pairing display text with an integer delay before it disappears.
 */
using UnityEngine;

public struct FeedbackSimpleText
{
    public string text;
    public int delayBeforeDisappear;
}
