/*
 * Exposes an inspector-assigned UnityEvent that Trigger fires on demand.
 */
using UnityEngine;
using UnityEngine.Events;

public class SimpleEvent : MonoBehaviour
{
    public UnityEvent simpleEvent;

    public void Trigger() {
        simpleEvent.Invoke();
    }
}
