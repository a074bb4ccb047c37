using UnityEngine;

/// <summary>
/// Pool of monoPoolable
/// Demonstration of PoolableMono, will suit mostly anything you'll need.
///
/// you can clone this script to create other pools of other kinds of PoolableMonoBehaviour
/// just quickly alter this one by replacing occurrences of "MonoPoolable" by the name of your PoolableMonoBehaviour derived class.
///
/// If you need a pool of cheaper monobehaviour, look at AbstractBehaviourPool
/// (allow spawn AbstractBehaviour derivatives with an optimized ELRENORMono, but not PoolableMono derivatives)
/// </summary>
/// 
public class MonoPool : AbstractPoolableMonoPool<PoolableMono> {
    
}
