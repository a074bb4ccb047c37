/*
 * Opens right after the RankMenuTip assigned in the inspector closes, which chains the two tips.
 * Init turns on _moveButton. Before the base request, every target corner is shifted 0.3 world
 * units to the right.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

namespace Tips
{
    public class RankMenuInfoTip : HighlighterTip
    {
        [SerializeField]
        private string buttonToHighlight;

        [SerializeField]
        private RankMenuTip _rankMenuTip;

        protected override bool InternalInit(EventHolder events)
        {
            _moveButton = true;
            events.onCloseTip.AddListener(OnTipClosed);
            return true;
        }

        private void OnTipClosed(TipDefinition arg0)
        {
            // Every closed tip raises onCloseTip, so this filters for the one referenced tip.
            if (arg0 == _rankMenuTip)
            {
                RequestOpen();
            }
        }

        protected override GameObject GetHighlight()
        {
            return GameObject.Find(buttonToHighlight);
        }

        protected override Button GetButton()
        {
            return toHighlight.GetComponentInChildren<Button>(true);
        }

        protected override Tip DoOpen(Vector3[] corners)
        {
            return base.DoOpen(corners);
        }

        protected override void RequestOpen(Vector3[] corners)
        {
            // Vector3 is a struct, so each corner is copied, changed and written back into the
            // caller's array. For example, (1.0, 2.0, 0) becomes (1.3, 2.0, 0).
            for (int i = 0; i < corners.Length; i++)
            {
                var corner = corners[i];
                corner.x += 0.3f;
                corners[i] = corner;
            }
            base.RequestOpen(corners);
        }
    }
}
