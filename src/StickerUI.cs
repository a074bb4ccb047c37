/*
 * One sticker cell in the grid. RefreshUI puts the sticker into exactly one state, and each state
 * sets its own background sprite. The sticker is locked while total stars are below starsRequired.
 * Otherwise it is placed or available when purchased, depending on whether a placement is saved,
 * or buyable with its diamond price shown. The stored state decides what a press does, and only
 * the available state acts, by saving a placement.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using static ELRENOR.GameEventSystem;

public class StickerUI : MonoBehaviour {
    [SerializeField] private Image stickerImage;
    [SerializeField] private Image stickerBackgroundImage;
    [SerializeField] private GameObject lockedGroup;
    [SerializeField] private GameObject stickerPriceArea;
    [SerializeField] private TextMeshProUGUI stickerPriceText;
    [SerializeField] private TextMeshProUGUI starsRequiredText;

    [SerializeField] private Sprite placedSprite;
    [SerializeField] private Sprite availableSprite;
    [SerializeField] private Sprite buyableSprite;
    [SerializeField] private Sprite lockedSprite;

    private StickerData _data;

    private enum eState {
        locked,
        placed,
        available,
        buyable,
    }

    private eState _currentState;

    public void InitWithData(StickerData data) {
        _data = data;
        RefreshUI();
    }

    private void OnEnable() {
    }

    private void OnDisable() {
        ELRENOR.GameEventSystem.UnregisterFromAllEvents(this);
    }

    private void OnStickerDataChanged(StickerData arg0) {
        if (arg0 == _data) {
            RefreshUI();
        }
    }

    public void RefreshUI() {
        stickerImage.sprite = _data.StickerImage;
        // The star check comes first, so a bought sticker without enough stars still shows as
        // locked. For example, requiring 30 stars with 25 earned is locked.
        if (_data.starsRequired > ScoreSystem.GetTotalStars()) {
            lockedGroup.SetActive(true);
            stickerPriceArea.SetActive(false);
            stickerImage.color                 = Color.grey;
            stickerBackgroundImage.sprite      = lockedSprite;
            starsRequiredText.text             = _data.starsRequired.ToString();
            _currentState = eState.locked;
            return;
        }

        lockedGroup.SetActive(false);
        // This undoes the grey tint from the locked branch when a cell is refreshed after it has
        // been unlocked.
        stickerImage.color = Color.white;
        if (StickerManager.HasPurchasedSticker(_data)) {
            if (StickerManager.IsPlaced(_data)) {
                _currentState = eState.placed;
                stickerBackgroundImage.sprite      = placedSprite;
            } else {
                _currentState = eState.available;
                stickerBackgroundImage.sprite      = availableSprite;
            }

            stickerPriceArea.SetActive(false);
        } else {
            stickerBackgroundImage.sprite      = buyableSprite;

            stickerPriceArea.SetActive(true);
            stickerPriceText.text = _data.diamondPrice.ToString();
            _currentState         = eState.buyable;
        }
    }

    public void OnButtonPressed() {
        switch (_currentState) {
            case eState.available:
                // Vector3.left is saved as a placeholder, and StickerCollectionWindow picks and
                // saves a random spot on its next rebuild. _currentState stays available until
                // RefreshUI runs again.
                var position = new StickerManager.StickerPosition(Vector3.left, 1);

                StickerManager.PlaceSticker(_data, position);
                break;
            case eState.locked:
                break;
            case eState.placed:
                break;
            case eState.buyable:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
}
