/*
 * Serializable pair linking a GestureType value to a BaseGesture prefab reference.
 */
using ELRENOR;
using System;
using UnityEngine;

[Serializable]
public class GesturePrefab
{
    public GestureType type;
    public BaseGesture prefabForType;

}
