/*
 * Drives a three-button variation picker for one unlockable. InitWithUnlockable puts each
 * variation's thumbnail on a button image and highlights the saved choice. A button press selects
 * that variation on the unlockable, which saves it, then raises an event and moves the highlight.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

public class TrophyRoomVariationSelector : MonoBehaviour
{
    TrophyRoomUnlockable unlockable;
    [SerializeField] Image[] variationButtons;
    [SerializeField] Image[] variationImages;
    [SerializeField] GameObject[] checkMarks;

    [SerializeField, Space] Sprite normalSprite;
    [SerializeField] Sprite selectedSprite;

    public void InitWithUnlockable(TrophyRoomUnlockable p_unlockable)
    {
        unlockable = p_unlockable;
        // The button, image and check-mark arrays are indexed by variation number, so any count
        // other than three is rejected before they are touched.
        if (p_unlockable.GetVariations().Length != 3)
        {
            Debug.LogError("Unlockable should have 3 variations");
            return;
        }

        var variations = unlockable.GetVariations();
        for (var i = 0; i < variations.Length; i++)
        {
            var var = variations[i];
            variationImages[i].sprite = var.thumbnailSprite;
            if (p_unlockable.selectedVariation == i)
            {
                // Only the saved variation triggers an update, which highlights it and resets
                // every other button.
                UpdateButton(i);
            }
        }

        GameEventSystem.Events.unlockableVariationShown.Invoke(unlockable);
    }

    public void OnButtonPressed(int index)
    {
        unlockable.SelectVariation(index);
        GameEventSystem.Events.unlockableVariationSelected.Invoke(unlockable);
        UpdateButton(index);
    }

    void UpdateButton(int index)
    {
        for (var i = 0; i < variationButtons.Length; i++)
        {
            // Example: index 1 marks button 1 as selected with its check mark, and buttons 0 and 2
            // get the normal sprite with no check mark. SetNativeSize then resizes each button to
            // its new sprite.
            variationButtons[i].sprite = (i == index) ? selectedSprite : normalSprite;
            checkMarks[i].SetActive(i == index);
            variationButtons[i].SetNativeSize();
        }
    }
}
