/*
 * On Start, adds a drone move-to state to the state machine of the Customer on the same object.
 */
using UnityEngine;

public class DroneMovement : MonoBehaviour
{
    void Start()
    {
        GetComponent<Customer>().Machine.addState(new CustomerDroneMoveToState());
    }
}
