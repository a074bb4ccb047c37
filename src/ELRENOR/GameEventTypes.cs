/*
 * Defines the event classes behind the game's events: GameEvent wraps UnityEvent and GameEvent<T>
 * wraps UnityEvent<T>, and both send AddListener and RemoveListener to GameEventSystem.Instance
 * instead of changing the listener list themselves. The Obsolete messages reserve
 * DirectAddListener and DirectRemoveListener for GameEventSystem, and these are the only members
 * here that change the base listener list. Invoke and Emit call the base UnityEvent invoke, and
 * the named subclasses at the end fix T for common payloads.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace ELRENOR
{

    /**Unity Event types*/
    [Serializable]
    public class GameEvent : UnityEvent, IEmitable
    {
        public void Invoke()
        {
            base.Invoke();
        }

        /// <summary>
        /// Hides rather than overrides UnityEvent.AddListener, so a call through a variable typed
        /// UnityEvent goes straight to the base list and skips GameEventSystem.
        /// </summary>
        public new void AddListener(UnityAction action)
        {
            GameEventSystem.Instance.Register(this, action);
        }

        /// <summary>
        /// Registers inside the scope returned by GameEventSystem.Context, which is disposed as
        /// soon as the registration returns.
        /// </summary>
        public void AddListener(UnityAction action, object context)
        {
            using (GameEventSystem.Context(context))
                AddListener(action);
        }

        public new void RemoveListener(UnityAction call)
        {
            GameEventSystem.Instance.Unregister(this, call);
        }


        [Obsolete("This function is only meant to be called by the GameEventSystem. Use AddListener instead.")]
        public void DirectAddListener(UnityAction action)
        {
            base.AddListener(action);
        }


        [Obsolete("This function is only meant to be called by the GameEventSystem. Use RemoveListener instead.")]
        public void DirectRemoveListener(UnityAction action)
        {
            base.RemoveListener(action);
        }
        
        /// <summary>
        /// typeof(void) marks an event with no payload; GameEvent&lt;T&gt; reports T, so an
        /// IntEvent reports typeof(int).
        /// </summary>
        public Type PayloadType => typeof(void);

        protected void Emit()
        {
            Invoke();
        }
    }


    [Serializable]
    public class GameEvent<T> : UnityEvent<T>, IEmitable
    {
        public new void Invoke(T p)
        {
            base.Invoke(p);
        }

        public new void AddListener(UnityAction<T> action)
        {
            GameEventSystem.Instance.RegisterPayload(this, action);
        }

        public void AddListener(UnityAction<T> action, object context)
        {
            using (GameEventSystem.Context(context))
                AddListener(action);
        }
        

        public new void RemoveListener(UnityAction<T> call)
        {
            GameEventSystem.Instance.Unregister(this, call);
        }


        [Obsolete("This function is only meant to be called by the GameEventSystem. Use AddListener instead.")]
        public void DirectAddListener(UnityAction<T> action)
        {
            base.AddListener(action);
        }


        [Obsolete("This function is only meant to be called by the GameEventSystem. Use Remove instead.")]
        public void DirectRemoveListener(UnityAction<T> action)
        {
            base.RemoveListener(action);
        }

        public Type PayloadType => typeof(T);
        
        /// <summary>
        /// Wraps p in a one-element object array, boxing value types, and calls the base array
        /// overload instead of the typed Invoke.
        /// </summary>
        protected void Emit(T p)
        {
            base.Invoke(new object[] { p });
        }
    
    }

    /**Custom GameEvents*/
    [Serializable]
    public class UnityObjectEvent : GameEvent<UnityEngine.Object>
    {
    }

    /// <summary>
    /// Each named [Serializable] subclass fixes T, and an instance is also a GameEvent&lt;T&gt;, so
    /// it fits fields of the generic type.
    /// </summary>
    [Serializable]
    public class GameObjectEvent : GameEvent<GameObject>
    {
    }

    [Serializable]
    public class TransformEvent : GameEvent<Transform>
    {
    }

    [Serializable]
    public class StringEvent : GameEvent<string>
    {
    }

    [Serializable]
    public class StringArrayEvent : GameEvent<string[]>
    {
    }

    [Serializable]
    public class BoolEvent : GameEvent<bool>
    {
    }

    [Serializable]
    public class IntEvent : GameEvent<int>
    {
    }

    [Serializable]
    public class IntArrayEvent : GameEvent<int[]> {}

    [Serializable]
    public class FloatEvent : GameEvent<float>
    {
    }

    [Serializable]
    public class ColorEvent : GameEvent<Color>
    {
    }


    [Serializable]
    public class Vector2Event : GameEvent<Vector2>
    {
    }

    [Serializable]
    public class Vector3Event : GameEvent<Vector3>
    {
    }

    [Serializable]
    public class Vector4Event : GameEvent<Vector4>
    {
    }

    [Serializable]
    public class QuaternionEvent : GameEvent<Quaternion>
    {
    }

    [Serializable]
    public class ShakeEvent : GameEvent<ShakeParameters>
    {

    }

    [Serializable]
    public class PopupEvent : GameEvent<PopupBaseWindow>
    {
    }
}
