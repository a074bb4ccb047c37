/*
 * Holds inspector references to a balloon anchor, a character, a service and station parameters;
 * it defines no behaviour.
 */
using UnityEngine;

public class BalloonDebugger : MonoBehaviour
{
    [SerializeField]
    private Transform balloonAnchor;

    [SerializeField] private Character targetCharacter;

    [SerializeField]
    private Service debugService;

    [SerializeField] private StationParameters debugStation;
}
