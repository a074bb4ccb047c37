// Pool of reusable objects: InitWithSize creates the first ones, Spawn takes a free one (creating it
// when none is left), Despawn gives it back; subclasses create the objects and react to both moves.
using System.Collections.Generic;
using UnityEngine;

public abstract class AbstractPool<T> where T : UnityEngine.Object
{
    private readonly Stack<T> freeObjects = new Stack<T>();
    private readonly List<T> usedObjects = new List<T>();

    protected Transform parentTransform { get; private set; }

    public virtual void InitWithSize(int size, Transform theParentTransform)
    {
        parentTransform = theParentTransform;
        for (int i = 0; i < size; i++)
        {
            freeObjects.Push(CreateObject());
        }
    }

    protected abstract T CreateObject();

    protected virtual void OnObjectSpawned(T theObject)
    {
    }

    protected virtual void OnObjectDespawned(T theObject)
    {
    }

    public T Spawn()
    {
        T theObject = null;
        while (freeObjects.Count > 0 && theObject == null)
        {
            theObject = freeObjects.Pop();
        }
        if (theObject == null)
        {
            theObject = CreateObject();
        }
        usedObjects.Add(theObject);
        OnObjectSpawned(theObject);
        return theObject;
    }

    public void Despawn(T theObject)
    {
        if (!usedObjects.Remove(theObject))
        {
            return;
        }
        OnObjectDespawned(theObject);
        if (theObject != null)
        {
            freeObjects.Push(theObject);
        }
    }
}
