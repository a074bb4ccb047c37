/*
 * Empty MonoBehaviour with no fields or behavior of its own.
 */
using UnityEngine;

namespace SylaZo.Scripts.UI {
    public class BoosterUI : MonoBehaviour {
    }
}
