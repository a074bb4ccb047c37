/*
 * Maps a customer to a deposit through its current order's service, using the index from the list.
 * With no list assigned, no customer is affected and SpawnContainer returns null.
 */
using MiveRix;
using UnityEngine;

public class DespositSettings : ScriptableObject {
    public ServiceDepositList deposits;
    public bool IsAffected(Customer customer) {
        var order = customer.currentOrder;
        return GetServiceIndex(order.service) >= 0;
    }
    public int GetServiceIndex(Service service) {
        if (deposits) return deposits.GetServiceIndex(service);
        return -1;
    } 

    public Deposit SpawnContainer(Customer customer, Vector3 position) {
        var index = GetServiceIndex(customer.currentOrder.service);
        if (index >= 0) {
            return deposits.SpawnContainer(customer, position, index);
        }
        return null;
    } 
}
