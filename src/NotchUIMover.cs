/*
 * Stores inspector-set model names and a position; no behaviour.
 */
using UnityEngine;

public class NotchUIMover : MonoBehaviour
{
    [SerializeField] private string[] modelNames;
    [SerializeField] private Vector3 position;
}
