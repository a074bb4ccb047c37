/*
 * Popup for buying one sticker with diamonds. Purchase is enabled only when the balance is at
 * least the price. A purchase spends the diamonds, saves the sticker as placed at Vector3.left (a
 * spot the collection window later swaps for a random one), marks it purchased and closes the
 * popup.
 */
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PurchaseStickerPopup : PopupBaseWindow {
    [SerializeField] private Image stickerImage;
    [SerializeField] private TextMeshProUGUI stickerPriceText;
    [SerializeField] private Button purchaseButton;
    private StickerData _data;

    public void InitWithStickerData(StickerData data) {
        _data = data;
        stickerImage.sprite = data.StickerImage;
        stickerPriceText.text = "x" +data.diamondPrice;

        purchaseButton.interactable = ScoreSystem.GetAvailableDiamonds() >= _data.diamondPrice;
    }

    public void OnPurchaseButtonPressed() {
        ScoreSystem.SpendDiamonds(_data.diamondPrice);
        var position = new StickerManager.StickerPosition(Vector3.left, 1);

        StickerManager.PlaceSticker(_data, position);
        StickerManager.PurchaseSticker(_data);
        Close();
    }
}
