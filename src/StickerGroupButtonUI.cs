/*
 * Tab button for one sticker group. It shows the group's name and how many of its stickers are
 * bought, and switches between selected and default text and background colours.
 * StickerCollectionWindow creates one per group and marks only the first as selected. Disabling
 * the button drops any event subscriptions it holds.
 */
using ELRENOR;
using static ELRENOR.GameEventSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StickerGroupButtonUI : ELRENORMono {
    [SerializeField] private TextMeshProUGUI groupNameText;
    [SerializeField] private TextMeshProUGUI countText;

    [SerializeField] private Color selectedTextColor;
    [SerializeField] private Color defaultTextColor;

    [SerializeField] private Color selectedBGColor;
    [SerializeField] private Color defaultBGColor;

    [SerializeField] private Image backgroundSprite;

    private StickerGroup _group;

    private void OnEnable() {}

    private void OnDisable() {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    public void InitWithStickerGroup(StickerGroup group) {
        _group = group;
        groupNameText.text = group.displayName;
        // Purchases are counted from each sticker's saved flag. For example, 2 bought out of 5
        // reads 2/5, and an empty list reads 0/0.
        int localCount = 0;
        foreach (var stickerData in group.stickers) {
            if (StickerManager.HasPurchasedSticker(stickerData)) {
                localCount += 1;
            }
        }
        countText.text = localCount + "/" + group.stickers.Count;
    }

    private void OnStickerGroupClicked(StickerGroup arg0) {
        // The button is selected only when the clicked group is its own group; otherwise it
        // reverts to the default colours.
        SetSelected(arg0 == _group);
    }

    public void SetSelected(bool selected) {
        if (selected) {
            groupNameText.color    = selectedTextColor;
            countText.color        = selectedTextColor;
            backgroundSprite.color = selectedBGColor;
        } else {
            groupNameText.color    = defaultTextColor;
            countText.color        = defaultTextColor;
            backgroundSprite.color = defaultBGColor;
        }
    }

    public void OnButtonPressed() {
    }
}
