/*
 * Logs each int passed to IntFunction to the Unity console.
 */
using UnityEngine;

namespace ELRENOR
{
    public class EventTester : MonoBehaviour 
    {
        public void IntFunction(int intParam)
        {
            Debug.Log($"Received int {intParam}");
        }

    }
}
