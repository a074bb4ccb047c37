// Empty component that hosts coroutines for code that is not a MonoBehaviour.
using UnityEngine;

public class CoroutineStarter : MonoBehaviour
{
}
