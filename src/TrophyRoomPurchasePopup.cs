/*
 * Popup offering one trophy room unlockable for diamonds. Close goes through only when canClose is
 * set. canClose comes from the caller at init, from a buy press, or from any unlockablePurchased
 * event while the popup is open, and that event also force-closes it.
 */
using ELRENOR;
using static ELRENOR.GameEventSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TrophyRoomPurchasePopup : PopupBaseWindow {
    [SerializeField] private TextMeshProUGUI diamondPrice;
    [SerializeField] private Button          buyButton;
    [SerializeField] private Button          crossButton;

    private TrophyRoomUnlockable unlockable;

    private bool canClose;

    public override void OnOpened() {
        Events.unlockablePurchased.AddListener(OnUnlockablePurchased,this);
        base.OnOpened();
    }

    public override void OnClosed() {
        GameEventSystem.UnregisterFromAllEvents(this);
        base.OnClosed();
    }

    private void OnUnlockablePurchased(TrophyRoomUnlockable arg0) {
        ForceClose();
    }

    public void InitWithUnlockable(TrophyRoomUnlockable p_unlockable,bool enableClose) {
        canClose    = enableClose;
        unlockable  = p_unlockable;
        diamondPrice.text = p_unlockable.DiamondCost().ToString();
        
        // Buy is disabled when the cost exceeds the balance (for example, cost 50 with 40
        // diamonds). Nothing here turns it back on.
        if (unlockable.DiamondCost() > ScoreSystem.GetAvailableDiamonds()) {
            buyButton.interactable = false;
        }

        // A forceBuy unlockable also disables all of the base class's close buttons.
        if (closeButtons.Length >= 1 && unlockable.forceBuy) {
            foreach (var button in closeButtons) {
                button.interactable = false;
            }
        }

        crossButton.gameObject.SetActive(enableClose);
    }

    public void OnButtonPressed() {
        // canClose is set before Purchase, so if purchasing raises unlockablePurchased, the popup
        // can close.
        canClose = true;
        unlockable.Purchase();
    }

    public override void Close() {
        if(canClose)
            base.Close();
    }

    private void ForceClose() {
        canClose = true;
        Close();
    }
}
