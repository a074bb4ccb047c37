/*
 * Base for animated UI windows. Open and Close set or reset the open and close Animator triggers,
 * and animator-driven callbacks then run OnOpening/OnOpened or OnClosing/OnClosed. Those callbacks
 * toggle the raycaster, run the one-shot callbacks and events, and deactivate or destroy the
 * object. When animation is off, or the controller lacks the trigger, Open and Close run those
 * pairs themselves. The isClosing and cancelClose flags let an Open issued mid-close keep the
 * window alive when the close finishes.
 */
using System;
using System.Collections;
using MiveRix;
using UnityEngine;
using UnityEngine.UI;

namespace ELRENOR
{
    [Serializable]
    [RequireComponent(typeof(Animator))]
    [RequireComponent(typeof(Canvas))]
    [RequireComponent(typeof(GraphicRaycaster))]
    public abstract class BaseWindow : ELRENORMono
    {
        public event Action OnWindowOpenend;
        public event Action OnWindowClosed;
        
        /// <summary>
        /// Reusable windows are only deactivated on close; the others are destroyed by OnClosed.
        /// </summary>
        [SerializeField] [BaseWindowOption] protected bool reuseWindow;

        [SerializeField] protected bool _useAnimation = true; 
        
        private static int animatorOpenTrigger = Animator.StringToHash("open");
        private static int animatorCloseTrigger = Animator.StringToHash("close");
        private static int animatorForceCloseTrigger = Animator.StringToHash("forceClose");

        protected Animator _animator;
        private Canvas _myCanvas;
        private GraphicRaycaster _graphicRaycaster;
        protected Action onClosed;
        protected Action onOpened;
        private bool cancelClose;
        private bool isClosing;

        [SerializeField] protected string overrideParentCanvas;
        
        /// <summary>
        /// Maps one of the three trigger hashes back to its name; any other hash gives "UNKNOWN".
        /// </summary>
        string HashToString(int hash)
        {
            if (hash == animatorOpenTrigger)
                return "open";
            if (hash == animatorCloseTrigger)
                return "close";
            if (hash == animatorForceCloseTrigger)
                return "forceClose";

            return "UNKNOWN";
        }

        ///<summary>Called when the window Opening</summary>
        protected virtual void TrackOpening()
        {
        }

        ///<summary>Called when the window Closing </summary>
        protected virtual void TrackClosing()
        {
        }

        public bool IsReusable()
        {
            return reuseWindow;
        }

        public string OverrideParentCanvas()
        {
            return overrideParentCanvas;
        }

        public bool IsOpening { get; private set; } = false;

        public Animator animator
        {
            get
            {
                if (!_animator)
                {
                    _animator = GetComponent<Animator>();
                }

                return _animator;
            }
        }

        public Canvas myCanvas
        {
            get
            {
                if (_myCanvas == null)
                {
                    _myCanvas = GetComponent<Canvas>();
                }

                return _myCanvas;
            }
        }

        GraphicRaycaster graphicRaycaster
        {
            get
            {
                if (_graphicRaycaster == null)
                {
                    _graphicRaycaster = GetComponent<GraphicRaycaster>();
                }

                return _graphicRaycaster;
            }
        }

        /// <summary>
        /// With animation off the Animator is disabled, so no state callbacks fire and Open and
        /// Close take their direct paths.
        /// </summary>
        protected virtual void Awake()
        {
            if (animator != null)
            {
                animator.enabled = _useAnimation;
            }
        }

        public virtual void Open()
        {
            Open(null);
        }

        public virtual void SetVisible(bool visible)
        {
            myCanvas.enabled = visible;
        }

        public bool IsVisible()
        {
            return myCanvas.enabled;
        }

        /// <summary>
        /// Opens with the canvas hidden and shows it one frame later, since yield return null
        /// resumes on the next frame.
        /// </summary>
        public void OpenThenEnableCanvasAtNextFrame()
        {
            SetVisible(false);

            Open();

            StartCoroutine(EnableCanvasAtNextFrame());
        }

        IEnumerator EnableCanvasAtNextFrame()
        {
            yield return null;

            SetVisible(true);
        }

        protected bool SetTrigger(int triggerId)
        {
            return SetOrResetTrigger(true, triggerId);
        }

        protected bool ResetTrigger(int triggerId)
        {
            return SetOrResetTrigger(false, triggerId);
        }

        /// <summary>
        /// Returns true only when an Animator with a controller has a parameter matching the hash;
        /// if any check fails it returns false, which Open and Close take as the cue to run their
        /// callbacks directly. Only the name hash is compared, not the parameter type.
        /// </summary>
        bool SetOrResetTrigger(bool set, int triggerId)
        {
            if (!animator)
                return false;

            if (!animator.runtimeAnimatorController)
                return false;

            if (animator.parameterCount == 0)
                return false;

            var parms = animator.parameters;
            if (parms == null)
                return false;

            foreach (AnimatorControllerParameter u in parms)
            {
                if (u.nameHash == triggerId)
                {
                    if (set)
                        animator.SetTrigger(triggerId);
                    else
                        animator.ResetTrigger(triggerId);
                    return true;
                }
            }
            return false;
        }

        public void Open(Action onOpened)
        {
            IsOpening = true;
            this.onOpened = onOpened;

            gameObject.SetActive(true);

            // If OnClosing has run and OnClosed has not yet, this open cancels the pending close,
            // so OnClosed will neither deactivate nor destroy the object. Example: Close starts
            // the close animation, Open is called before it ends, and the window stays up.
            cancelClose = isClosing;
            if (cancelClose)
            {
                Debug.LogWarning("Closing " + gameObject.name + " has been cancelled!");
            }

            // Clears a pending close trigger so it cannot fire after the open one.
            ResetTrigger(animatorCloseTrigger);
            if (_useAnimation)
            {
                if (!SetTrigger(animatorOpenTrigger))
                {
                    OnOpening();
                    OnOpened();
                }
            }
            else
            {
                // Both callbacks go through DelayExec with zero delay, because the disabled
                // Animator will not drive them.
                this.DelayExec(0, delegate
                {
                    OnOpening();
                    OnOpened();
                });
            }
        }


        /// <summary>
        /// Closes this window
        /// </summary>
        public virtual void Close()
        {
            Close(null);
        }

        public void Close(Action onClosed)
        {
            this.onClosed = onClosed;

            // Mirrors Open: a pending open trigger is cleared before the close one is set.
            ResetTrigger(animatorOpenTrigger);
            if (_useAnimation)
            {
                if (!SetTrigger(animatorCloseTrigger))
                {
                    OnClosing();
                    OnClosed();
                }
            }
            else
            {
                this.DelayExec(0, delegate
                {
                    OnClosing();
                    OnClosed();
                });
            }
        }

        /// <summary>
        /// Its used for an immediate closing of the window
        /// </summary>
        public void ForceClose()
        {
            // An inactive object's Animator does not update, so the trigger is evaluated by a
            // manual Update before deactivation.
            this.animator.SetTrigger(animatorForceCloseTrigger);
            this.animator.Update(Time.deltaTime);
            this.gameObject.SetActive(false); //we need to disable the object now
        }

        /// <summary>
        /// Callback called by the animator when the opening animation starts
        /// </summary>
        public virtual void OnOpening()
        {
            // Clicks are ignored while the open animation plays; OnOpened turns the raycaster back
            // on.
            graphicRaycaster.enabled = false;
            TrackOpening();
        }

        /// <summary>
        /// Callback called by the animator when the opening animation ends
        /// </summary>
        public virtual void OnOpened()
        {
            IsOpening = false;
            graphicRaycaster.enabled = true;
            if (onOpened != null)
            {
                onOpened();
            }

            // Event subscribers are cleared after firing, so each subscription fires once; the
            // onOpened callback stays until the next Open replaces it.
            OnWindowOpenend?.Invoke();
            OnWindowOpenend = null;
        }

        /// <summary>
        /// Callback called by the animator when the closing animation starts
        /// </summary>
        public virtual void OnClosing()
        {
            // isClosing stays true until OnClosed, and Open reads it to cancel the close.
            isClosing = true;
            graphicRaycaster.enabled = false;
            TrackClosing();
        }

        /// <summary>
        /// Callback called by the animator when the closing animation ends
        /// </summary>
        public virtual void OnClosed()
        {
            // A non-reusable window is destroyed unless the close was cancelled by a reopen.
            if (!cancelClose)
                this.gameObject.SetActive(false);
            if (onClosed != null)
            {
                onClosed();
            }

            if (!reuseWindow && !cancelClose)
            {
                Destroy(this.gameObject);
            }

            // Both flags are reset so the next close cycle starts without a cancel.
            isClosing = false;
            cancelClose = false;
            
            OnWindowClosed?.Invoke();
            OnWindowClosed = null;
        }

        /// <summary>
        /// Lets outside code cancel, or restore, the deactivation and destruction of a pending
        /// close before OnClosed runs.
        /// </summary>
        public void SetCancelClose(bool val)
        {
            cancelClose = val;
        }

        public void SetAnimSpeed(float speed)
        {
            // Reads the cached field, so it acts only after the animator property has filled it,
            // which Awake does.
            if (_animator)
            {
                _animator.speed = speed;
            }
        }
    }
}
