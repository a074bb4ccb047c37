/*
 * Declares two abstract pools over AbstractPool; the Behaviour variant refuses to initialize
 * without a parent Transform.
 */
using UnityEngine;

public abstract class AbstractObjectPool<T> : AbstractPool<T> where T : UnityEngine.Object {}

public abstract class AbstractBehaviourPool<T> : AbstractPool<T> where T : UnityEngine.Behaviour {

    public override void InitWithSize(int size, Transform theParentTransform) {
        if(theParentTransform == null) {
            throw new System.Exception("This type of AbstractPool requires a Transform 'theParentTransform' to be initialized.");
        }
        base.InitWithSize(size, theParentTransform);
    }

    protected override T CreateObject() {
        // Each pooled instance is a new component added to the parent's GameObject, so they all
        // share that one GameObject.
        return parentTransform.gameObject.AddComponent<T>();
    }
}
