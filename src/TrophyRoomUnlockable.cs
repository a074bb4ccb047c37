/*
 * Represents one trophy-room item that can be bought with diamonds. Its chosen variation and
 * purchase flag are stored in PlayerData under keys built from unlock_id, and cost, star
 * requirement and unlocked status come from TrophyRoomUnlockableParams. When enabled, it shows its
 * image only if the item is unlocked and restores the saved variation. Purchase spends diamonds,
 * records the unlock, resets the variation to 0 and raises the events that the unlock button and
 * selector respond to.
 */
using System;
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class TrophyRoomUnlockable : ELRENORMono
{
    [SerializeField] public string unlock_id;
    /// <summary>
    /// Each entry pairs the full trophy-room image with its selector thumbnail; the index into this
    /// array is the saved variation.
    /// </summary>
    [SerializeField] variation[] variations;

    [Serializable]
    public struct variation
    {
        public Sprite sprite; // image used in trophy room
        public Sprite thumbnailSprite; // image used in diamond trophy room selector
    }

    [SerializeField] public Sprite defaultThumbnailSprite;
    [SerializeField] public bool forceBuy;
    [SerializeField] public GameObject unlockVFX;

    public TrophyUnlockButton unlockButton { get; set; }

    /// <summary>
    /// Index into variations; SelectVariation turns any value at or past the end into 0.
    /// </summary>
    [HideInInspector] public int selectedVariation;

    Image _unlockableImage;

    /// <summary>
    /// Looked up once on first access and cached.
    /// </summary>
    public Image UnlockableImage
    {
        get
        {
            if (_unlockableImage == null)
            {
                _unlockableImage = GetComponent<Image>();
            }

            return _unlockableImage;
        }
    }

    [ContextMenu("Toggle variation")]
    void ToggleVariation()
    {
        // Stepping past the last index wraps to 0 in SelectVariation, so with three variations
        // repeated toggles cycle 0, 1, 2, 0.
        selectedVariation++;
        SelectVariation(selectedVariation);
    }

    Animator _animator;

    public Animator Animator
    {
        get
        {
            if (_animator == null)
            {
                _animator = GetComponent<Animator>();
            }

            return _animator;
        }
    }

    void OnEnable()
    {
        var isUnlocked = ScriptableObjectSingleton<TrophyRoomUnlockableParams>.Instance.IsUnlocked(unlock_id);
        UnlockableImage.enabled = isUnlocked;
        if (isUnlocked)
        {
            // Restores the saved variation, defaulting to 0. This also saves it again and plays
            // the bump.
            SelectVariation(PlayerData.LoadInt($"variation_{unlock_id}", 0));
            Animator.SetTrigger("Show");
        }
    }

    public void SelectVariation(int index)
    {
        selectedVariation = index;
        // Only the upper bound is checked, and any overflow becomes 0 rather than wrapping around,
        // e.g. 5 with three variations selects 0.
        if (selectedVariation >= variations.Length)
        {
            selectedVariation = 0;
        }

        UnlockableImage.sprite = variations[selectedVariation].sprite;
        // Every selection is saved immediately, so the choice survives a reload.
        PlayerData.SaveInt($"variation_{unlock_id}", selectedVariation);
        PlayBump();
    }

    public Sprite GetThumbnail()
    {
        if (ScriptableObjectSingleton<TrophyRoomUnlockableParams>.Instance.IsUnlocked(unlock_id))
        {
            return variations[selectedVariation].thumbnailSprite;
        }

        return defaultThumbnailSprite;
    }

    public variation[] GetVariations()
    {
        return variations;
    }

    public void Purchase()
    {
        // The purchase guard reads the saved unlocked_ flag directly instead of calling
        // IsUnlocked.
        if (PlayerData.LoadInt($"unlocked_{unlock_id}", 0) == 1)
        {
            Debug.LogWarning("Already purchased that upgrade");
            return;
        }

        ScoreSystem.SpendDiamonds(ScriptableObjectSingleton<TrophyRoomUnlockableParams>.Instance.DiamondCost(unlock_id));
        PlayerData.SaveInt($"unlocked_{unlock_id}", 1);
        // A new purchase always starts on the first variation.
        PlayerData.SaveInt($"variation_{unlock_id}", 0);
        selectedVariation = 0;
        // TrophyUnlockButton listens for this to refresh itself and every price tag's
        // affordability.
        GameEventSystem.Events.unlockablePurchased.Invoke(this);
        GameEventSystem.Events.diaryPartBought.Invoke(unlock_id);
    }

    public int DiamondCost()
    {
        return ScriptableObjectSingleton<TrophyRoomUnlockableParams>.Instance.DiamondCost(unlock_id);
    }

    public int StarsRequired()
    {
        return ScriptableObjectSingleton<TrophyRoomUnlockableParams>.Instance.StarsRequired(unlock_id);
    }

    public void PlayUnlock()
    {
        Animator.SetTrigger("Unlock");
    }

    public void PlayBump()
    {
        {
            Animator.SetTrigger("Bump");
        }
    }

    public void PlayVFX()
    {
        // Spawned as a sibling at this object's local position and moved to the last sibling slot,
        // so it draws above the other UI children.
        var vfx = Instantiate(unlockVFX);
        vfx.transform.SetParent(transform.parent, false);
        vfx.transform.localPosition = transform.localPosition;
        vfx.transform.SetAsLastSibling();
    }

    /// <summary>
    /// Unity also calls a method named Reset when the component is added or reset in the Inspector,
    /// so that clears this item's saved data too.
    /// </summary>
    void Reset()
    {
        PlayerData.Delete($"unlocked_{unlock_id}");
        PlayerData.Delete($"variation_{unlock_id}");
    }

    [CheatFunction(CheatCategory.Data, true)]
    static void ResetTrophies()
    {
        // FindObjectsOfTypeAll also returns inactive objects, so hidden trophies are cleared as
        // well.
        foreach (TrophyRoomUnlockable trophy in Resources.FindObjectsOfTypeAll(typeof(TrophyRoomUnlockable)))
        {
            trophy.Reset();
        }
    }
}
