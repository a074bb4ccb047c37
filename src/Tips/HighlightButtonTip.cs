using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

namespace Tips
{
    /// <summary>
    /// A tip that reveals and highlights one button the first time it is shown; the button's owner
    /// gives the target and keeps the button hidden until the tip has triggered.
    /// </summary>
    [CreateAssetMenu(menuName = "Tips/HighlightButtonTip")]
    public class HighlightButtonTip : HighlighterTip
    {
        private GameObject _target;
        private bool _initialized;

        public void SetHighlightTarget(GameObject target)
        {
            _target = target;
            if (_initialized && IsActive() && !Triggered)
            {
                RequestOpen();
            }
        }

        protected override bool InternalInit(EventHolder events)
        {
            _initialized = true;
            _moveButton = true;
            if (_target && !Triggered)
            {
                RequestOpen();
            }
            return true;
        }

        protected override void RequestOpen(Vector3[] corners)
        {
            // Triggered is set here, so the owner shows the button from now on.
            if (_target)
            {
                _target.SetActive(true);
            }
            base.RequestOpen(corners);
        }

        protected override GameObject GetHighlight()
        {
            return _target;
        }

        protected override Button GetButton()
        {
            return _target ? _target.GetComponentInChildren<Button>(true) : null;
        }
    }
}
