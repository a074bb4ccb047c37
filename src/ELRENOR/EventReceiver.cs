/*
 * Registers each EventTarget in the serialized targets array when the component is enabled and
 * unregisters them when disabled, so they are active only while it is enabled; a null array skips
 * both.
 */
using UnityEngine;
using UnityEngine.Events;

namespace ELRENOR {
    public class EventReceiver : ELRENORMono {
        [SerializeField] 
        private EventTarget[] targets;

        private void OnEnable() {
            if (targets == null) {
                return;
            }
            for (int i = 0; i < targets.Length; ++i) {
                targets[i].Register();
            }
        }

        private void OnDisable() {
            if (targets == null) {
                return;
            }
            for (int i = 0; i < targets.Length; ++i) {
                targets[i].Unregister();
            }
        }
    }
}
