// Game class (was missing from the tree): a Pointable on a moving object; its hitbox follows the
// object every frame.
using UnityEngine;

namespace ELRENOR
{
    public class DynamicPointable : Pointable
    {
        private void LateUpdate()
        {
            RefreshHitbox(transform.position);
        }
    }
}
