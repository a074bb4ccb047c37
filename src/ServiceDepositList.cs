/*
 * Pairs services with deposit prefabs; the index of a pair links the lookup to the spawn.
 */
using System;
using UnityEngine;

public class ServiceDepositList : ScriptableObject
{
    [Serializable]
    public struct ServiceAndDespositPrefab {
        public Service service;
        public Deposit prefab;
    }

    [SerializeField] private ServiceAndDespositPrefab[] serviceAndPrefabs;
    
    public int GetServiceIndex(Service service) {
        int count = serviceAndPrefabs == null ? 0 : serviceAndPrefabs.Length;
        while (--count >= 0) if (serviceAndPrefabs[count].service == service) break;
        return count;
    }

    public Deposit SpawnContainer(Customer customer, Vector3 position, int index) {
        var result = UnityEngine.Object.Instantiate(serviceAndPrefabs[index].prefab, position, Quaternion.identity);
        result.FromCustomer(customer);
        return result;
    }
}
