/*
 * Blocker popup that sets the Blocker_UI bit on PointerManager once fully opened and clears it
 * after closing, so PointerManager's Update stops while the blocker is shown. Opening also asks
 * PopupManager to put unblockable windows on top.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ELRENOR
{
    public class UI_Blocker : PopupBaseWindow
    {
        [SerializeField] private Image backgroundImage;

        public override void Open()
        {
            base.Open();
            PopupManager.SetUnblocableWindowsOnTop();
        }

        public override void OnOpened()
        {
            base.OnOpened();
            if (PointerManager.Instance)
                PointerManager.Instance.SetBlockTo((int)PointerManager.eBlockedBy.Blocker_UI, true);
        }

        public override void OnClosed()
        {
            base.OnClosed();
            if (PointerManager.Instance)
                PointerManager.Instance.SetBlockTo((int)PointerManager.eBlockedBy.Blocker_UI, false);
        }

        public void SetColor(Color color)
        {
            // With no background image assigned, this does nothing.
            if (backgroundImage)
            {
                backgroundImage.color = color;
            }
        }
    }
}
