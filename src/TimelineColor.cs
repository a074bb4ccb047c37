/*
 * Serializable struct pairing a name substring with a line color.
 */
using UnityEngine;
using UnityEngine.Playables;
using System;

[Serializable]
public struct timelineColor
{
    public string nameContains;
    public Color lineColor;
}
