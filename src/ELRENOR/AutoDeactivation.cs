using UnityEngine;

namespace ELRENOR
{
    /// <summary>
    /// Deactivates its object as soon as it wakes up.
    /// </summary>
    internal class AutoDeactivation : MonoBehaviour
    {
        private void Awake()
        {
            // Turns itself off on its first Awake, so the object only stays inactive.
            gameObject.SetActive(false);
        }
    }
}
