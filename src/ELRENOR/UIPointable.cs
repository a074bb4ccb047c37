/*
 * Pointable for UI elements: after each enable it refreshes its hitbox from the transform every
 * 0.1 seconds for about two seconds, and ActivateUIPointable re-registers it at a given position.
 */
using System.Collections;
using UnityEngine;

namespace ELRENOR
{
    public class UIPointable : Pointable
    {
        protected override void OnEnable()
        {
            StartCoroutine(nameof(StartUpdateHitbox));
        }

        private IEnumerator StartUpdateHitbox()
        {
            float start = Time.time;
            while (Time.time - start < 2f)
            {
                yield return new WaitForSeconds(0.1f);
                RefreshHitbox(transform.position);
            }
        }

        public void ActivateUIPointable(Vector2 UIPosition,bool activate = true)
        {
            enabled = activate;
            if (activate)
            {
                RefreshHitbox(UIPosition);
                // Removing first avoids AddPointableObject's duplicate exception when the object
                // is already registered.
                PointerManager.RemovePointableObject(this);
                PointerManager.AddPointableObject(this);
            }
        }
    }
}
