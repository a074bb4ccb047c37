/*
 * Drives one slot of the inventory tray: it shows an Inventory.Slot's state in its image, lets the
 * player delete a clickable product, and slides along the tray when an earlier slot is removed.
 * TrayUI creates it and calls InitTrayItem, then either marks it visible or leaves it parked past
 * the last visible slot. Slot events refresh the image only for the matching slot. Clicking plays
 * a sprite-sequence removal, and the clicked flag keeps deletion events from hiding the item
 * before that sequence ends.
 */
using System.Collections;
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TrayItemUI : ELRENORMono
{
    public static float defaultHeightPos = 0f;
    [SerializeField] public Image productImage;
    [SerializeField] protected Button button;
    [Space(6f)][SerializeField] protected Image removeImage;
    [SerializeField] protected Sprite[] removeSprites;

    public int TrayItemIndex { get; set; }

    public Inventory.Slot InventorySlot => mySlot;

    /// <summary>
    /// Set from OnClick until the end of OnClickCoroutine; while it is true, OnProductDeleted
    /// leaves hiding the item to the coroutine.
    /// </summary>
    protected bool clicked = false;
    /// <summary>
    /// Tint for a full slot: the preview colour until the flying product lands and sets white, then
    /// reset to the preview colour whenever the item leaves the visible tray.
    /// </summary>
    protected Color fullSlotColor;

    protected bool isInVisibleTray = false;
    protected Coroutine moveDownCoroutine = null;
    protected int moveDownDuration = 0;
    /// <summary>
    /// Signed distance still to travel, summed over every MoveDown call since the current slide
    /// began; it is zeroed when the slide ends.
    /// </summary>
    protected float moveOffset = 0;
    protected Inventory.Slot mySlot;

    private void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    public void MoveToTopOfTray()
    {
        MoveToTopOfTray(TrayUI.Instance.TrayMovementDirection, TrayUI.Instance.IsVerticalTray);
    }

    public void MoveToTopOfTray(Vector2 trayMovementDirection,bool isVerticalTray)
    {
        // Parks the item one step past the last visible slot. Example: vertical tray, step 138,
        // direction (0,-1) and inventory size 5 give firstSlotLocalPosition + (0,-690).
        transformCached.localPosition = TrayUI.firstSlotLocalPosition + (isVerticalTray ? TrayUI.trayItemUIactualHeight : TrayUI.trayItemUIactualWidth) * trayMovementDirection * Hero.Instance.Inventory.GetSize();
    }

    public void MoveDown(bool isVerticalTray, bool withAnimation)
    {
        if (!isInVisibleTray)
            return;

        // The step keeps the direction's sign and is subtracted later, so the item moves toward
        // the first slot: with direction y = -1 and height 138, moveOffset is -138 and y rises by
        // 138.
        moveOffset += isVerticalTray ? TrayUI.trayItemUIactualHeight * TrayUI.Instance.TrayMovementDirection.y : TrayUI.trayItemUIactualWidth * TrayUI.Instance.TrayMovementDirection.x;
        
        if (moveDownCoroutine == null)
            moveDownCoroutine = StartCoroutine(MoveDownCoroutine(isVerticalTray, withAnimation));
        else
            moveDownDuration -= ScriptableObjectSingleton<GameParameters>.Instance.trayItemUImoveDownDuration;
    }
    
    public void OnClick()
    {
        if (!mySlot.IsFull() || !mySlot.product.DeleteByClick)
            return;

        // clicked is set first so that deletion handlers for this slot defer to OnClickCoroutine,
        // and productDestroyedInInventory fires while the slot still holds its product, before
        // Empty(true) clears it.
        clicked = true;
        GameEventSystem.Events.productDestroyedInInventory.Invoke(mySlot);
        mySlot.Empty(true);
        StartCoroutine(OnClickCoroutine());
        SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.removeItemFromTraySFX, ScriptableObjectSingleton<GameParameters>.Instance.trayAMG);
    }

    public void InitTrayItem(Inventory.Slot slot)
    {
        mySlot = slot;
        fullSlotColor = ScriptableObjectSingleton<GameParameters>.Instance.trayItemUIPreviewColor;

        clicked = false;

        using (GameEventSystem.Context(this))
        {
            EventHolder events = GameEventSystem.Events;
            events.productRemovedFromInventory.AddListener(OnProductDeleted);
            events.productRemovedFromInventoryWithAnimation.AddListener(OnProductDeleted);
            events.productAddedToInventory.AddListener(OnProductAdded);
            events.slotReservedInInventory.AddListener(OnSlotReserved);
            events.slotPreviewChanged.AddListener(OnSlotPreviewChanged);
        }

        UpdateProductImage();
        productImage.preserveAspect = true;
        // Every item starts hidden and parked past the visible end; TrayUI then calls
        // SetIsInVisibleTray for the first Inventory.GetSize() items.
        RemoveFromVisibleTray();
    }

    public Inventory.Slot GetSlot()
    {
        return mySlot;
    }

    protected IEnumerator MoveDownCoroutine(bool isVerticalTray,bool withAnimation)
    {
        WaitForEndOfFrame timeStep = new WaitForEndOfFrame();
        
        Vector3 originalPos = transformCached.localPosition;
        Vector3 pos = originalPos;
        moveDownDuration = 0;

        SetInteractable(false);
        
        if (withAnimation)
            yield return new WaitForSeconds(ScriptableObjectSingleton<GameParameters>.Instance.trayItemUIremoveDuration / 1000f + 0.1f);
        
        // The timer counts whole milliseconds: each frame adds the truncated deltaTime, which is
        // about 16 per frame at 60 fps.
        while (moveDownDuration < ScriptableObjectSingleton<GameParameters>.Instance.trayItemUImoveDownDuration)
        {
            moveDownDuration += (int) (Time.deltaTime*1000);
            if (isVerticalTray)
            {
                pos.y = Mathf.Lerp(originalPos.y, (originalPos.y-moveOffset), (float)moveDownDuration/ScriptableObjectSingleton<GameParameters>.Instance.trayItemUImoveDownDuration);
            }
            else
            {
                pos.x = Mathf.Lerp(originalPos.x, (originalPos.x-moveOffset), (float)moveDownDuration/ScriptableObjectSingleton<GameParameters>.Instance.trayItemUImoveDownDuration);
            }
            transformCached.localPosition = pos;
            yield return timeStep;
        }

        // Sets the exact end point and clears the slide state, so the next MoveDown starts a fresh
        // coroutine.
        if (isVerticalTray)
        {
            pos.y = originalPos.y-moveOffset;
        }
        else
        {
            pos.x = originalPos.x-moveOffset;
        }
        transformCached.localPosition = pos;
        moveOffset = 0;
        
        moveDownCoroutine = null;
        // The item becomes clickable again only if it was not taken out of the visible tray during
        // the slide.
        SetInteractable(isInVisibleTray);
    }

    protected IEnumerator OnClickCoroutine()
    {
        // Each sprite gets an equal share of the removal duration: 400 ms over 4 sprites gives 0.1
        // s per sprite.
        WaitForSeconds wfs = new WaitForSeconds((float)ScriptableObjectSingleton<GameParameters>.Instance.trayItemUIremoveDuration/removeSprites.Length / 1000f);
        SetInteractable(false);
        removeImage.enabled = true;
        for (int i = 0; i < removeSprites.Length; i++)
        {
            removeImage.sprite = removeSprites[i];
            yield return wfs;
        }
        removeImage.enabled = false;
        clicked = false;
        UpdateProductImage();
        RemoveFromVisibleTray();
    }
    private void OnProductDeleted(Inventory.Slot slot)
    {
        if (mySlot != slot)
            return;

        // Deletions caused by a click are finished by OnClickCoroutine instead.
        if (!clicked)
        {
            UpdateProductImage();
            RemoveFromVisibleTray();
        }
    }

    private void OnProductAdded(Inventory.Slot slot)
    {
        if (mySlot != slot)
            return;
        
        UpdateProductImage();
    }

    private void OnSlotReserved(Inventory.Slot slot)
    {
        if (mySlot != slot)
            return;

        UpdateProductImage();
    }

    private void OnSlotPreviewChanged(Inventory.Slot slot)
    {
        if (mySlot != slot)
            return;
        
        UpdateProductImage();
    }

    public void SetIsInVisibleTray()
    {
        isInVisibleTray = true;
        SetVisible(true);
        SetInteractable(true);
    }

    public void SetIsNotInVisibleTray()
    {
        isInVisibleTray = false;
    }

    protected void SetVisible(bool visible)
    {
        productImage.enabled = visible;
    }

    protected void SetInteractable(bool interactable)
    {
        button.interactable = interactable;
    }

    protected void UpdateProductImage()
    {
        if (!mySlot.IsEmpty())
        {
            productImage.sprite = null;
            productImage.sprite = mySlot.GetPreviewSprite();
        }
        else
        {
            productImage.sprite = null;
        }
        
        // Colour follows the slot state: clear when empty, the preview colour when reserved,
        // fullSlotColor when full. A slot in none of these states keeps its current colour.
        if (mySlot.IsEmpty())
        {
            productImage.color = Color.clear;
        }
        else if (mySlot.IsReserved())
        {
            productImage.color = ScriptableObjectSingleton<GameParameters>.Instance.trayItemUIPreviewColor;
        }
        else if (mySlot.IsFull())
        {
            productImage.color = fullSlotColor;
        }
    }
    
    protected void RemoveFromVisibleTray()
    {
        SetIsNotInVisibleTray();
        SetVisible(false);
        SetInteractable(false);
        MoveToTopOfTray();
        // Resetting the tint means the next product shown here appears as a preview until
        // FlyingProductArrivedOnTray sets it to white.
        fullSlotColor = ScriptableObjectSingleton<GameParameters>.Instance.trayItemUIPreviewColor;
    }

    public void FlyingProductArrivedOnTray()
    {
        fullSlotColor = Color.white;;
        SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.itemArrivedOnTraySFX, ScriptableObjectSingleton<GameParameters>.Instance.trayAMG);
        // Fires the "Loot" trigger on the parent tray's animator, then refreshes this image before
        // announcing the arrival with this item.
        GetComponentInParent<TrayUI>().myAnimator.SetTrigger("Loot");
        UpdateProductImage();
        GameEventSystem.Events.productArrivedInInventory.Invoke(this);
    }
}
