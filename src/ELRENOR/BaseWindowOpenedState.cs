/*
 * Reports a window's opening animation to the BaseWindow on the animator's GameObject. Entering
 * the state calls OnOpening, and OnOpened follows once, either when the state has played through
 * or when it is left early.
 */
using UnityEngine;

namespace ELRENOR
{
    public class BaseWindowOpenedState : StateMachineBehaviour
    {
        /// <summary>
        /// Set on enter and cleared by whichever of update or exit reports first, so OnOpened fires
        /// once per entry.
        /// </summary>
        bool _running = false;
        private BaseWindow _w;
        /// <summary>
        /// Looks the component up only until it is found; while it is missing, every call logs an
        /// error and returns null.
        /// </summary>
        BaseWindow BaseWindow(Animator animator)
        {
            if (!_w)
                _w = animator.gameObject.GetComponent<BaseWindow>();
            if (!_w)
                Debug.LogError("Animator " + animator.name + " has no BaseWindow component");
            return _w;
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, UnityEngine.Animations.AnimatorControllerPlayable controller)
        {
            // normalizedTime reaches 1 at the end of the state's first full play.
            if (_running && stateInfo.normalizedTime >= 1f)
            {
                _running = false;
                BaseWindow w = BaseWindow(animator);
                if (w)
                    w.OnOpened();
            }
        }


        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            _running = true;
            BaseWindow w = BaseWindow(animator);
            if (w)
                w.OnOpening();
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (_running)
            {
                _running = false;
                BaseWindow w = BaseWindow(animator);
                if (w)
                    w.OnOpened();
            }
        }
    }
}
