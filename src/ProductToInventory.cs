/*
 * Animates a product icon flying from where the loot appeared to its tray slot, then notifies that
 * slot and destroys itself. It also destroys itself if the level is cleared during the flight.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

public class ProductToInventory : ELRENORMono
{
    [SerializeField] private Image productImage;
    private Vector3 initialPosition;
    private TrayItemUI trayItem;
    private RectTransform trayItemRectTransform;

    public void InitWithSprite(Sprite aSprite,TrayItemUI aTrayItem)
    {
        trayItem = aTrayItem;
        trayItemRectTransform=trayItem.GetComponent<RectTransform>();
        productImage.sprite = aSprite;
        productImage.preserveAspect = true;
        initialPosition=transformCached.position;
        initialPosition.z = 0f;
        // The destination is passed as a callback rather than a fixed point, so it can be
        // recomputed from the tray item's current rect.
        GameEventSystem.Events.onClearLevel.AddListener(OnClearLevel,this);
        MoveTransformWithCMR.Instance.MoveTransform(transformCached, initialPosition,
            CalculateDestination, ScriptableObjectSingleton<GameParameters>.Instance.lootToTrayTravelDuration,1f, OnArrived);
    }

    private void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    private void OnClearLevel()
    {
        Destroy(gameObject);
    }

    private Vector3 CalculateDestination()
    {
        Vector3 dest = trayItemRectTransform.GetCenterFromScreenUIOverlayToScreenCoordinates();
        dest.z = 0f;
        return dest;
    }

    public void SetSprite(Sprite sprite)
    {
        productImage.sprite = sprite;
    }

    /// <summary>
    /// The tray item is told first, so it can recolour its image and raise
    /// productArrivedInInventory before this icon is destroyed.
    /// </summary>
    private void OnArrived()
    {
        trayItem.FlyingProductArrivedOnTray();
        Destroy(gameObject);
    }
}
