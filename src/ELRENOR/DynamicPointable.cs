using UnityEngine;

namespace ELRENOR
{
    /// <summary>
    /// A Pointable on a moving object; its hitbox follows the object every frame.
    /// </summary>
    public class DynamicPointable : Pointable
    {
        private void LateUpdate()
        {
            RefreshHitbox(transform.position);
        }
    }
}
