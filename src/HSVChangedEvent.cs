/*
 * Serializable UnityEvent carrying three float arguments, wireable in the Inspector.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class HSVChangedEvent : UnityEvent<float, float, float> { }
