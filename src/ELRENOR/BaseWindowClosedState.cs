/*
 * Animator state behaviour for a window's close state. Entering the state calls the window's
 * OnClosing. OnClosed then follows once, when the state's normalized time reaches 1 or when the
 * state exits, whichever comes first.
 */
using UnityEngine;
using UnityEngine.Animations;

namespace ELRENOR
{
    public class BaseWindowClosedState : StateMachineBehaviour
    {
        bool _running = false;
        private BaseWindow baseWindow;

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex,
            AnimatorControllerPlayable controller)
        {
            // _running keeps OnClosed from running a second time; a normalized time of 1 marks the
            // end of the state's first pass.
            if (_running && stateInfo.normalizedTime >= 1)
            {
                _running = false;
                if (baseWindow)
                {
                    baseWindow.OnClosed();
                }
            }
        }

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            _running = true;
            baseWindow = animator.gameObject.GetComponent<BaseWindow>();
            if (baseWindow)
            {
                baseWindow.OnClosing();
            }
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (_running)
            {
                _running = false;
                if (baseWindow)
                {
                    baseWindow.OnClosed();
                }
            }
        }
    }
}
