/*
 * Highlights the named button a configurable time after a past-rank menu popup opens. Other popups
 * are ignored. Init sets _moveButton to false, unlike RankMenuInfoTip, which opens when this tip
 * closes.
 */
using ELRENOR;
using Sirenix.OdinInspector;
using MiveRix;
using UnityEngine;
using UnityEngine.UI;
using SylaZo.Scripts.UI.PastRankUI;

namespace Tips
{
    public class RankMenuTip : HighlighterTip
    {
        [SerializeField]
        private string buttonToHighlight;
        
        [SuffixLabel("seconds")]
        [SerializeField]
        private float _openDelay = 2f;

        protected override bool InternalInit(EventHolder events)
        {
            _moveButton = false;
            events.onOpenPopup.AddListener(OnPopupOpened);
            return true;
        }

        void OnPopupOpened(PopupBaseWindow arg0)
        {
            if (arg0 is PastRankMenu)
            {
                // The delay is scheduled through DelayExec on the opened popup itself, with
                // _openDelay seconds (2 by default).
                arg0.DelayExec(_openDelay, () => RequestOpen());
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
    }
}
