/*
 * Component whose Start and Update do nothing.
 */
using UnityEngine;

public class RicePlantPart : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
