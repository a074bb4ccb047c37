/*
 * Collection button that opens the trophy room popup and keeps an alert badge up to date. The
 * badge shows only when at least one unlockable can be bought and some trophy item is unseen. It
 * is recomputed on enable and on the seen, purchased, diamond-count and played events, which are
 * registered through the base class's Awake context.
 */
using ELRENOR;
using TMPro;
using UnityEngine;

public class StickerCollectionButton : PopupWindowButton<TrophyRoomPopupWindow> {
    [SerializeField] eAlertType alertType;

    [SerializeField] GameObject alertObject;

    [SerializeField] TextMeshProUGUI alertNumberText;

    protected override void AwakeRegisterEvents(EventHolder events) {
        events.unlockableAvailableSeen.AddListener(UpdateUnlockAlert);
        events.unlockablePurchased.AddListener(OnUnlockablePurchased);
        events.diamondsCountChanged.AddListener(OnDiamondCountChanged);
        events.unlockedPlayed.AddListener(OnUnlockPlayed);
    }

    protected override void Refresh() {
        UpdateUnlockAlert();
    }

    protected override void OnEnable() {
        base.OnEnable();
        UpdateUnlockAlert();
    }

    private void OnUnlockPlayed(WorldMapDayButton_UI arg0) {
        UpdateUnlockAlert();
    }

    private void OnDiamondCountChanged() {
        UpdateUnlockAlert();
    }

    private void OnUnlockablePurchased(TrophyRoomUnlockable arg0) {
        UpdateUnlockAlert();
    }

    private void UpdateUnlockAlert() {
        // Listeners added in Awake stay subscribed until OnDestroy, so calls can arrive while the
        // object is inactive. OnEnable recomputes the badge when the object returns.
        if (!gameObject.activeInHierarchy) {
            return;
        }

        var numberOfUnlocksAvailableForBuy = ScriptableObjectSingleton<TrophyRoomUnlockableParams>.Instance
            .NumberOfUnlocksAvailableForBuy();
        var hasNew                         = ScriptableObjectSingleton<TrophyRoomUnlockableParams>.Instance.IsAnyUnseenTrophyItem();
        alertObject.SetActive(numberOfUnlocksAvailableForBuy > 0 && hasNew);

        // The text is set even while the badge is hidden. Number mode shows the buyable count (for
        // example 3), and the other mode shows a fixed "!".
        switch (alertType) {
            case eAlertType.number:
                alertNumberText.text = numberOfUnlocksAvailableForBuy.ToString();
                break;
            case eAlertType.exclamationMak:
                alertNumberText.text = "!";
                break;
            default:
                throw new System.ArgumentOutOfRangeException();
        }
    }

    private enum eAlertType {
        number,
        exclamationMak
    }
}
