using System;
using System.Collections.Generic;
using System.Diagnostics;

using ELRENOR;
using ELRENOR.Core;
using static ELRENOR.GameEventSystem;

using Sirenix.OdinInspector;

using UnityEngine;
using UnityEngine.Playables;

using Prime31.StateKit;

using SylaZo.Scripts;

using Debug = UnityEngine.Debug;

/// <summary>
/// Base class for customer and staff behaviours. Composes a state-machine to manage Character states,
/// and provides a gateway from the Character to monobehaviour methods of interest.
/// </summary>
public abstract class CharacterBehaviour : ELRENOR.ELRENORMono
{

    #region private data
    /// <summary>
    /// Base walking speed; cinematic subclasses may return a different value through the virtual
    /// Speed property.
    /// </summary>
    [SerializeField]
    float speed = 4f;

    /// <summary>
    /// Character object that this behaviour is attached to.
    /// </summary>
    private Character _character;
    private Station _currentStation;

    /// <summary>
    /// Only subclasses create the machine and queue, in their OnEnable; until then, every method
    /// that touches them throws on null.
    /// </summary>
    protected SKStateMachine<CharacterBehaviour> _machine;
    protected Queue<BaseParam> _stateQueue;
    #endregion
    
    #region properties
    /// <summary>
    /// Return the state machine for this behaviour. This can be reused after destroy.
    /// </summary>
    /// <value>The machine.</value>
    [ShowInInspector]
    public SKStateMachine<CharacterBehaviour> Machine
    {
        get { return _machine; }
    }

    public void OverrideSpeed(float speed)
    {
        this.speed = speed;
    }

    /// <summary>
    /// Gets the character.
    /// </summary>
    /// <value>The character.</value>
    public Character Character
    {
        get
        {
            // Resolved lazily and cached, so the first access may come before Awake order is
            // settled; logs once per access while the component stays missing.
            if (_character == null)
            {
                _character = GetComponent<Character>();
                if(_character == null)
                {
                    Debug.LogError(gameObject.name + " inherits CharacterBehaviour but has not Character component");
                }
            }
            return _character;
        }
    }

    public virtual float Speed
    {
        get { return speed; }
        set { speed = value; }
    }

    /// <summary>
    /// Gets or sets the current cashier station of the character
    /// </summary>
    /// <value>The current cashier station.</value>
    public Station currentStation
    {
        get { return _currentStation; }
        set { _currentStation = value; }
    }
    #endregion

    #region monobehaviour methods
    protected virtual void OnEnable()
    {
        EnableTick();
    }

    /// <summary>
    /// Re-attach onTick action.
    /// Useful for services
    /// </summary>
    protected void EnableTick()
    {
        // Replaces rather than adds the handler, so only one behaviour per Character receives
        // ticks at a time.
        Character.onTick = Tick;
    }

    protected virtual void OnDisable()
    {
        // Ends the running state before dropping the machine so its cleanup runs; a subclass must
        // build a new machine on the next enable.
        if (_machine != null)
        {
            if(_machine.currentState != null) 
            { 
                _machine.currentState.end();
            }
            _machine = null;
        }
        // Detaches the tick so a disabled behaviour no longer drives the machine, which is null at
        // this point; a tick held by another behaviour is left in place.
        if (Character.onTick != null && Character.onTick.Target == (object)this)
        {
            Character.onTick = null;
        }
    }
    #endregion

    #region protected methods

    /// <summary>
    /// Enqueues state params into a list of states to be triggered, in sequence, after the current state is ended.
    /// </summary>
    /// <param name="baseParams">State params.</param>
    public void EnqueueStateParams(params BaseParam[] baseParams)
    {
        for (int i = 0; i < baseParams.Length; i++)
        {
            _stateQueue.Enqueue(baseParams[i]);
        }
        // Only the array overload raises this event; EnqueueStateParam adds silently.
        Events.stateParamsEnqueued.Invoke(baseParams);
    }

    public void EnqueueStateParam(BaseParam param)
    {
        _stateQueue.Enqueue(param);
    }

    /// <summary>
    /// Returns the current state queue count
    /// </summary>
    /// <returns></returns>
    public int StateQueueCount()
    {
        return _stateQueue.Count;
    }
    /// <summary>
    /// Clears the state queue.
    /// </summary>
    public void ClearStateQueue()
    {
        _stateQueue.Clear();
    }

    /// <summary>
    /// Conveniency method to build a MoveToParam out of a destination and add it to the state queue.
    /// </summary>
    /// <param name="characterDestination">Character destination.</param>
    protected virtual void EnqueueCharacterDestination(ICharacterDestination characterDestination)
    {
        MoveToParam moveToParam = new MoveToParam(characterDestination);
        EnqueueStateParam(moveToParam);
    }

    /// <summary>
    /// Sets target for look at to a position. (Position is world positon)
    /// </summary>
    /// <param name="position">World Position</param>
    public void SetLookAt(Vector3 position, bool instantLookAt = false)
    {
        // Flattening the target to the character's own height keeps an instant turn a pure yaw,
        // with no tilt.
        if (instantLookAt)
        {
            position.y = Character.characterTransform.position.y;
            Character.characterTransform.LookAt(position);
        }
        Character.lookAtTarget = position;
    }

    public void SetLookAtCamera()
    {
        // A fixed world point far down negative Z is used as the camera direction.
        SetLookAt(new Vector3(0, 0, -100), false);
    }

    /// <summary>
    /// CinematicMove
    /// Convenience method to move a character in a cinematic.
    /// Override it to move your character.
    /// </summary>
    /// <param name="position">Position to move the character to</param>
    /// <param name="_speed">Movement speed</param>
    public virtual void CinematicMoveTo(Vector3 position, float _speed = -1f)
    {
        
    }
    #endregion

    /// <summary>
    /// Throws if the machine has no current state yet.
    /// </summary>
    public Type GetCurrentStateType()
    {
        return _machine.currentState.GetStateType();
    }

    #region Animation debug

    [CheatFunction(CheatCategory.InGame, true)]
    public static void ToggleShowAnimStates()
    {
        showAnimStates = !showAnimStates;
    }

    [EditorPrefs]
    private static bool showAnimStates = false;

    private static string ClipDebug(AnimationClip clip)
    {
        return clip ? clip.name : "<none>";
    }

    private bool ShowAnimStates
    {
        get { return showAnimStates; }
    }

    protected virtual void OnDrawGizmos()
    {
        if (!ShowAnimStates)
        {
            return;
        }

        // The text is assembled but not drawn or logged by the code shown here.
        string txt = "";

        var animator = Character.GetAnimator();
        if (animator)
        {
            var clips = animator.GetCurrentAnimatorClipInfo(0);
            txt += "Animator\n";
            for (int i = 0, n = clips.Length; i < n; ++i)
            {
                var weight = clips[i].weight;
                txt += ("Current clip " + ClipDebug(clips[i].clip) + " " + weight.ToString("0.00")).InColor(weight > 0 ? Color.green : Color.grey);
                txt += "\n";
            }
        }
        else
        {
            // Without an animator there is nothing else to report.
            return;
        }

        var simpleAnimation = animator.GetComponent<SimpleAnimation>();
        if (simpleAnimation && simpleAnimation.clip)
        {
            txt += "Simple  : " + simpleAnimation.enabled + "\nclip : ";
            txt += ClipDebug(simpleAnimation.clip);
            txt += "\n";

            var enumerable = simpleAnimation.GetStates();
            if (enumerable != null)
            {
                foreach (var state in enumerable)
                {
                    if (state != null)
                    {
                        var weight = state.weight;
                        txt += (" Simple State" + ClipDebug(state.clip) + " " + weight.ToString("0.00")).InColor(weight > 0 ? Color.green : Color.gray);
                        txt += "\n";
                    }
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Debug class helper
    /// </summary>
    public static class ShowDebug
    {
        /// <summary>
        /// UI debug interface to show the behaviour debug
        /// </summary>
        public static bool showDebug;

        /// <summary>
        /// Calls are compiled away in builds without the DEBUG symbol.
        /// </summary>
        [Conditional("DEBUG")]
        public static void Update(CharacterBehaviour c)
        {

            string text = c.name + " in state " + (c._machine.currentState == null ? "NULL" : c._machine.currentState.ToString());
            text += "\n" + c._stateQueue.Count + " states in queue";
            foreach (BaseParam state in c._stateQueue)
            {
                text += "\n" + state.ToString();
            }

            text += "\nAnim coroutine :" + (c.Character.cineAnimationCoroutine != null ? "yes" : "no");
            text += "\nLoop coroutine :" + (c.Character.cineAnimationLoopOnLastCoroutine != null ? "yes" : "no");

            if (c.Character.cineSimpleAnimation != null)
            {
                text += "\nAnim weight:" + c.Character.cineAnimationOutput.GetWeight();
            }

        }
    }

    public void AddState<T>() where T : CharacterState, new()
    {
        // Skipping existing types keeps one instance per state type in the machine.
        if (_machine.HasState<T>())
        {
            return;
        }
        _machine.addState(new T() );
    }

    protected void AddParticleEventForwarder()
    {
        // Adds a new component on every call; calling twice leaves two forwarders on the animator
        // object.
        Character.GetAnimator().gameObject.AddComponent<AnimationParticleEventForwarder>();
    }

    protected void AddSFXEventForwarder()
    {
        Character.GetAnimator().gameObject.AddComponent<AnimationEventSFXForwarder>();
    }

    public abstract void OnActionFinished();

    protected abstract void Tick();
}
