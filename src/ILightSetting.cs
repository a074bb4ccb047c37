/*
 * Contract giving a color remap vector, a light color, and light values evaluated for a given
 * time.
 */
using UnityEngine;

public interface ILightSetting
{
    Vector2 ColorRemapVector { get; }
    Color LightColor { get; }

    LightValues EvaluateForTime(float time);
}
