// Pool of PoolableMono copies of a prefab under a parent: free copies are inactive; Spawn activates
// one (instantiating more when needed), Despawn deactivates it, DespawnAll takes every copy back.
using System.Collections.Generic;
using UnityEngine;

public abstract class AbstractPoolableMonoPool<T> where T : PoolableMono
{
    private T prefab;
    private Transform parent;
    private readonly Stack<T> freeObjects = new Stack<T>();
    private readonly List<T> usedObjects = new List<T>();

    public void InitWithSize(int size, T thePrefab, Transform theParent)
    {
        prefab = thePrefab;
        parent = theParent;
        for (int i = 0; i < size; i++)
        {
            T item = Create();
            if (item != null)
            {
                item.gameObject.SetActive(false);
                freeObjects.Push(item);
            }
        }
    }

    private T Create()
    {
        if (prefab == null)
        {
            Debug.LogError(GetType().Name + ": no prefab to pool");
            return null;
        }
        // worldPositionStays false keeps the prefab's local position, rotation and scale relative
        // to the parent.
        T item = parent != null ? Object.Instantiate(prefab, parent, false) : Object.Instantiate(prefab);
        item.name = prefab.name;
        return item;
    }

    public virtual T Spawn()
    {
        T item = null;
        // Popping until a non-null entry drops free entries that are null or destroyed; if none is
        // left, a new copy is made.
        while (freeObjects.Count > 0 && item == null)
        {
            item = freeObjects.Pop();
        }
        if (item == null)
        {
            item = Create();
        }
        usedObjects.Add(item);
        item.gameObject.SetActive(true);
        return item;
    }

    public virtual void Despawn(T myPoolableMono)
    {
        // Only items handed out by this pool come back, and a second Despawn of one item does
        // nothing, so the free stack never holds it twice.
        if (!usedObjects.Remove(myPoolableMono) || myPoolableMono == null)
        {
            return;
        }
        myPoolableMono.gameObject.SetActive(false);
        freeObjects.Push(myPoolableMono);
    }

    public void DespawnAll()
    {
        // A copy is iterated because Despawn removes items from usedObjects.
        foreach (T item in usedObjects.ToArray())
        {
            Despawn(item);
        }
    }
}
