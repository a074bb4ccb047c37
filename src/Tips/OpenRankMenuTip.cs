/*
 * After any hero rank-up, highlights the active scene object named buttonToHighlight. The
 * highlighter base receives that object's first child Button, inactive ones included. DoOpen only
 * defers to the base.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

namespace Tips
{
    public class OpenRankMenuTip : HighlighterTip
    {
        [SerializeField]
        private string buttonToHighlight;


        protected override bool InternalInit(EventHolder events)
        {
            events.heroRankUp.AddListener(OnHeroRankUp);
            return true;
        }

        private void OnHeroRankUp(RankUpData arg0)
        {
            RequestOpen();
        }

        protected override GameObject GetHighlight()
        {
            // GameObject.Find matches only active objects by name and returns null when none
            // matches.
            return GameObject.Find(buttonToHighlight);
        }

        protected override Button GetButton()
        {
            return toHighlight.GetComponentInChildren<Button>(true);
        }

        protected override Tip DoOpen(Vector3[] corners)
        {
			return (base.DoOpen(corners));
        }
    }
}
