// Runs an action on every live object of type T in the loaded scenes.
using System;
using UnityEngine;

public static class ForEach<T> where T : UnityEngine.Object
{
    public static void Do(Action<T> action)
    {
        foreach (T item in UnityEngine.Object.FindObjectsOfType<T>())
        {
            action(item);
        }
    }
}
