/*
 * Shows one unlockable's purchase button: its thumbnail, its diamond price and a price tag whose
 * sprite and text material show whether the player can afford it. InitForTrophyRoomUnlockable must
 * run first, because every other method reads the unlockable it stores, and it also links the
 * unlockable back to this button. After that, purchase and variation events for the same
 * unlockable refresh the button. A press reports an unlocked item, plays an error on an
 * unaffordable one, or opens the purchase popup.
 */
using DG.Tweening;
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TrophyUnlockButton : ELRENORMono
{
    [SerializeField] GameObject diamondArea;
    [SerializeField] public Button button;
    [SerializeField] TextMeshProUGUI diamondText;
    [SerializeField] Image thumbnailImage;

    [SerializeField, Space] Image priceTagImage;
    [SerializeField] Sprite availablePriceTagSprite;
    [SerializeField] Sprite unavailablePriceTagSprite;

    [SerializeField, Space] Material availablePriceTagMaterial;
    [SerializeField] Material unavailablePriceTagMaterial;

    [SerializeField, Space] Animator animator;

    TrophyRoomUnlockable unlockable;
    PlayerData.ProfileBool _hasplayed;

    void OnEnable()
    {
        // Listeners are registered with this as owner, so the single call in OnDisable removes all
        // three.
        GameEventSystem.Events.unlockableVariationSelected.AddListener(OnUnlockableVariationSelected, this);
        GameEventSystem.Events.unlockablePurchased.AddListener(OnUnlockablePurchased, this);
        // Runs on any purchase, not only this one, because spending diamonds can change what is
        // still affordable.
        GameEventSystem.Events.unlockablePurchased.AddListener(_ => { UpdateColors(); }, this);
    }

    void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    void OnUnlockablePurchased(TrophyRoomUnlockable arg0)
    {
        if (arg0 == unlockable)
        {
            // Punches the scale by 0.2 on each axis over 0.4 s with vibrato 1 and elasticity 0.5,
            // then rebuilds the button for its new unlocked state.
            transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.4f, 1, 0.5f);
            InitForTrophyRoomUnlockable(arg0);
        }
    }

    void OnUnlockableVariationSelected(TrophyRoomUnlockable arg0)
    {
        if (arg0 == unlockable)
        {
            thumbnailImage.sprite = unlockable.GetThumbnail();
        }
    }

    PlayerData.ProfileBool HasPlayedData
    {
        get
        {
            // Created on first access and keyed by unlock_id, so it needs an unlockable to be set
            // first.
            return _hasplayed ?? (_hasplayed = new PlayerData.ProfileBool($"stars_animation_{unlockable.unlock_id}", false));
        }
    }

    public bool HasSeenUnlock(string unlock_id)
    {
        return PlayerData.LoadInt($"HasSeenUnlockable_{unlock_id}", 0) == 1;
    }

    public void InitForTrophyRoomUnlockable(TrophyRoomUnlockable p_unlockable)
    {
        unlockable = p_unlockable;
        unlockable.unlockButton = this;
        thumbnailImage.sprite = unlockable.GetThumbnail();
        diamondText.text = p_unlockable.DiamondCost().ToString();

        // The seen flag is saved as 1 only if the item was affordable at that moment. An item
        // first seen while too expensive stays unseen and is checked again on later inits.
        if (!HasSeenUnlock(unlockable.unlock_id))
        {
            Debug.Log($"not seen {unlockable.unlock_id}");
            var canAfford = unlockable.DiamondCost() <= ScoreSystem.GetAvailableDiamonds();
            PlayerData.SaveInt($"HasSeenUnlockable_{unlockable.unlock_id}", canAfford ? 1 : 0);
            GameEventSystem.Events.unlockableAvailableSeen.Invoke();
            if (unlockable.forceBuy)
            {
                // forceBuy disables the button only on an unseen init; nothing here enables it
                // again.
                button.interactable = false;
            }
        }
        else
        {
            Debug.Log($"seen {unlockable.unlock_id}");
        }

        UpdateColors();
        thumbnailImage.sprite = unlockable.GetThumbnail();
        diamondText.text = p_unlockable.DiamondCost().ToString();
        // The price area is hidden once the item is unlocked.
        diamondArea.SetActive(!ScriptableObjectSingleton<TrophyRoomUnlockableParams>.Instance.IsUnlocked(p_unlockable.unlock_id));
        UpdateColors();
        // MonoBehaviour.Invoke turns the animator on after 0.5 s.
        Invoke(nameof(EnableAnimator), 0.5f);
        GameEventSystem.Events.unlockableAvailable.Invoke(unlockable);
    }

    void UpdateColors()
    {
        // Equal counts as affordable, e.g. cost 50 with 50 diamonds shows the available tag.
        var isAffordable = unlockable.DiamondCost() <= ScoreSystem.GetAvailableDiamonds();
        priceTagImage.sprite = isAffordable ? availablePriceTagSprite : unavailablePriceTagSprite;
        diamondText.fontMaterial = isAffordable ? availablePriceTagMaterial : unavailablePriceTagMaterial;
    }

    void EnableAnimator()
    {
        animator.enabled = true;
    }

    public void OnButtonPressed()
    {
        // Already unlocked items only raise the press event; no purchase logic runs.
        if (ScriptableObjectSingleton<TrophyRoomUnlockableParams>.Instance.IsUnlocked(unlockable.unlock_id))
        {
            GameEventSystem.Events.unlockableButtonPressed.Invoke(unlockable);
            return;
        }

        if (unlockable.DiamondCost() > ScoreSystem.GetAvailableDiamonds())
        {
            // Plays an error animation on the parent popup's diamond counter instead of opening
            // the purchase popup.
            GetComponentInParent<TrophyRoomPopupWindow>().playerDiamondCountAnimator.SetTrigger("error");
            return;
        }

        // Passes the negation of forceBuy along with the unlockable to the popup.
        PopupManager.PopWindow<TrophyRoomPurchasePopup>(PopupManager.popupList.TrophyRoomPurchasePopup, false, null, false)
            .InitWithUnlockable(unlockable, !unlockable.forceBuy);
    }
}
