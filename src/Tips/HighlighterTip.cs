using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

namespace Tips
{
    /// <summary>
    /// A tip pointing at a UI object found at open time; the tip opens around the object's corners
    /// and the object's button closes it. With _moveButton the button is lifted above the tip's
    /// blocker while the tip is open, then put back.
    /// </summary>
    public abstract class HighlighterTip : TipDefinition
    {
        protected GameObject toHighlight;
        protected bool _moveButton;

        private Button _button;
        private Transform _buttonParent;
        private int _buttonSiblingIndex;

        protected abstract GameObject GetHighlight();

        protected abstract Button GetButton();

        // Finds the object to highlight and asks to open around its corners.
        protected void RequestOpen()
        {
            toHighlight = GetHighlight();
            if (!toHighlight)
            {
                Debug.LogWarning("HighlighterTip " + name + ": nothing to highlight");
                return;
            }

            var corners = new Vector3[4];
            RectTransform rectTransform = toHighlight.GetComponent<RectTransform>();
            if (rectTransform)
            {
                rectTransform.GetWorldCorners(corners);
            }
            else
            {
                Vector3 p = toHighlight.transform.position;
                corners[0] = corners[1] = corners[2] = corners[3] = p;
            }
            RequestOpen(corners);
        }

        protected override Tip DoOpen(Vector3[] corners)
        {
            if (!toHighlight)
            {
                toHighlight = GetHighlight();
            }

            Tip tip = base.DoOpen(corners);
            _button = toHighlight ? GetButton() : null;
            if (_button)
            {
                _button.onClick.AddListener(OnHighlightedButtonClicked);
                if (_moveButton && tip)
                {
                    _buttonParent = _button.transform.parent;
                    _buttonSiblingIndex = _button.transform.GetSiblingIndex();
                    _button.transform.SetParent(tip.transform, true);
                }
            }
            if (tip)
            {
                tip.OnWindowClosed += RestoreButton;
            }
            return tip;
        }

        private void OnHighlightedButtonClicked()
        {
            if (_openPopup)
            {
                _openPopup.Close();
            }
            else
            {
                RestoreButton();
            }
        }

        private void RestoreButton()
        {
            if (_button)
            {
                _button.onClick.RemoveListener(OnHighlightedButtonClicked);
                if (_buttonParent)
                {
                    _button.transform.SetParent(_buttonParent, true);
                    _button.transform.SetSiblingIndex(_buttonSiblingIndex);
                }
            }
            _button = null;
            _buttonParent = null;
        }
    }
}
