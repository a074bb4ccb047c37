/*
 * Queues work from any thread and runs it on Unity's main thread during this singleton's Update,
 * which empties the whole locked queue each frame.
 */
using MiveRix;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnityMainThreadDispatcher : SingletonAutoInstance<UnityMainThreadDispatcher>
{
    private static readonly Queue<Action> _executionQueue = new Queue<Action>();

    public void Update()
    {
        lock (_executionQueue)
        {
            while (_executionQueue.Count > 0)
            {
                _executionQueue.Dequeue().Invoke();
            }
        }
    }

    public static void Enqueue(IEnumerator action)
    {
        lock (_executionQueue)
        {
            _executionQueue.Enqueue(() =>
            {
                _instance.StartCoroutine(action);
            });
        }
    }

    public static void Enqueue(Action action)
    {
        Enqueue(ActionWrapper(action));
    }

    /// <summary>
    /// A plain action is wrapped in a coroutine: the action runs when StartCoroutine begins the
    /// coroutine, which then waits one frame and ends.
    /// </summary>
    private static IEnumerator ActionWrapper(Action a)
    {
        a();
        yield return null;
    }

    [RuntimeInitializeOnLoadMethod]
    static void OnRuntimeInitialize()
    {
        EnsureInstance();    
    }

    protected override void Awake()
    {
        base.Awake();
        // Only the instance that the singleton keeps is preserved across scene loads.
        if(Instance == this)
            DontDestroyOnLoad(gameObject);
    }
}
