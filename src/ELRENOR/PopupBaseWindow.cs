/*
 * Popup layer over BaseWindow that adds PopupManager stack registration, open and close sound
 * effects, close buttons wired to Close, and option flags read from outside. Open registers the
 * popup and raises the open event. OnClosed unregisters it and raises the close event before
 * BaseWindow may destroy it, and OnDestroy unregisters any popup destroyed while still on the
 * stack. A static BlockInput flag switches itself off three seconds after being set.
 */
using System.Collections;
using MiveRix;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace ELRENOR
{
    public class PopupBaseWindow : BaseWindow
    {
        [Header("Popup Base Window")]
        [SerializeField] [BaseWindowOption] protected bool isFullScreen;
        [SerializeField] [BaseWindowOption] protected bool alwaysLoaded;
        [SerializeField] [BaseWindowOption] protected bool usesLoadingScreen;
        [SerializeField] [BaseWindowOption] protected bool usesBlocker;
        [SerializeField] [BaseWindowOption] protected bool closeOnBackButton = true;
        [Header("SFX")]
        [SerializeField] protected AudioMixerGroup audioMixerGroup;
        [SerializeField] protected SFX onOpenedSFX;
        [SerializeField] protected SFX onClosedSFX;
        [SerializeField] protected SFX onClickedSFX;
        [SerializeField] protected Button[] closeButtons;

        /// <summary>
        /// With the default alpha of 0 the blocker is transparent unless a popup sets its own
        /// color.
        /// </summary>
        [SerializeField] [BaseWindowOption] protected Color blockerColor = new Color(0.25f, 0.25f, 0.25f, 0);

        public bool enforceScreenRatio = false;

        protected override void Awake()
        {
            base.Awake();

            // Close buttons call Close directly; BasePopupDialog adds its -1 callback to the same
            // buttons.
            if (closeButtons != null)
            {
                foreach (Button closeButton in closeButtons)
                {
                    closeButton.onClick.AddListener(Close);
                }
            }
        }

        /// <summary>
        /// Tracks whether this popup is on PopupManager's stack, so OnDestroy removes only
        /// registered popups.
        /// </summary>
        private bool isOnStack;

        private static bool _blockInput;

        public virtual bool UnBlocable => false;

        public bool CloseOnBackButton()
        {
            return closeOnBackButton;
        }

        public bool UsesLoadingScreen()
        {
            return usesLoadingScreen;
        }

        public bool IsFullScreen()
        {
            return isFullScreen;
        }

        public bool UsesBlocker()
        {
            return usesBlocker;
        }
        
        public void SetUsesBlocker(bool block)
        {
            usesBlocker = block;
        }

        public Color BlockerColor()
        {
            return blockerColor;
        }

        private void OnDestroy()
        {
            if (isOnStack)
                PopupManager.RemoveFromStack(this);
        }

        private void OnApplicationQuit()
        {
            PopupManager.applicationQuiting = true;
        }

        public override void OnClosing()
        {
            base.OnClosing();
            PlayOnClosedSFX();
        }

        /// <summary>
        /// Unregistering and the event come before base.OnClosed, which may destroy the object.
        /// </summary>
        public override void OnClosed()
        {
            PopupManager.RemoveFromStack(this);
            isOnStack = false;
            GameEventSystem.Events.onClosedPopup.Invoke(this);
            base.OnClosed();
        }

        protected virtual void PlayOnClosedSFX()
        {
            SFXSingletonPlayer.StaticPlay(onClosedSFX, audioMixerGroup);
        }

        /// <summary>
        /// Only this parameterless Open registers the popup; BaseWindow.Open(Action) is not virtual
        /// and skips the stack and the event.
        /// </summary>
        public override void Open()
        {
            base.Open();
            PopupManager.AddOnStack(this);
            isOnStack = true;
            GameEventSystem.Events.onOpenPopup.Invoke(this);
        }

        public override void OnOpening()
        {
            base.OnOpening();
            PlayOnOpenedSFX();
        }

        public override void OnOpened()
        {
            base.OnOpened();

            // A popup flagged for the loading screen hides that screen once it is fully opened.
            if (usesLoadingScreen)
            {
                PopupManager.HideLoadingScreen();
            }
        }

        protected virtual void PlayOnOpenedSFX()
        {
            SFXSingletonPlayer.StaticPlay(onOpenedSFX, audioMixerGroup);
        }


        /// <summary>
        /// Example: setting true at time 0 makes it false about three seconds later, unless it is
        /// set false sooner, which stops the stored timer. The coroutine runs on the
        /// DelayExecInstance object, so it does not depend on any popup's lifetime.
        /// </summary>
        public static bool BlockInput
        {
            get { return _blockInput; }
            set
            {
                _blockInput = value;
                if (value)
                {
                    // Setting true again starts a second timer without stopping the first.
                    _resetBlockInput = SingletonAutoInstance<MonoBehaviourExtensions.DelayExecInstance>.Instance.StartCoroutine(
                        ResetBlockInput());
                }
                else if (_resetBlockInput != null)
                {
                    SingletonAutoInstance<MonoBehaviourExtensions.DelayExecInstance>.Instance.StopCoroutine(
                        _resetBlockInput);
                }
            }
        }

        static Coroutine _resetBlockInput;

        static IEnumerator ResetBlockInput()
        {
            yield return new WaitForSeconds(3);
            BlockInput = false;
        }
    }
}
