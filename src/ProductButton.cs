/*
 * Button that hands its loot product to the hero. A click lowers the predicted stock and reserves
 * an inventory slot, and finishing work on the button executes the loot and consumes stock.
 * CanHeroWorkOnButton decides whether the hero may start, raising inventoryFull when there is no
 * room.
 */
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;
using UnityEngine.Audio;

public class ProductButton : ItemButtonWithResult, ISimpleGamePointProvider
{
	[AnchorRef( "CanHostSimpleGames", iconName = "simpleGame")] 
    public AnchorReference simpleGamePoint;

    public StartGame gameBeforeLoot;

    public LootObject loot;

    public AnchorReference GetSimpleGamePoint()
    {
        return simpleGamePoint;
    }

    public override BaseParam[] CreateStateParams()
    {
        return new BaseParam[]
        {
            new HeroProductButtonParam(this) {timedAnimation = workAnimation}
        };
    }

    /// <summary>
    /// Returns the first available button in the scene whose loot is this product; matching buttons
    /// without stock are skipped, and false means none was found.
    /// </summary>
    public static bool FindProductButton(Product product, out ProductButton button)
    {
        button = null;
        var array = GameObject.FindObjectsOfType<ProductButton>();
        foreach ( ProductButton ipb in array)
        {
            if( ipb.IsAvailable() == false) continue;
            if (ipb.loot.product == product)
            {
                button = ipb;
                return true;
            }
        }
        return false;
    }

    public override ServiceResult result
    {
        get
        {
            return loot;
        }
    }

    protected override AudioMixerGroup audioMixerGroup => ScriptableObjectSingleton<GameParameters>.Instance.productsAMG;

    public override SFX onClickedSFX => ScriptableObjectSingleton<GameParameters>.Instance.productsClickSFX;
    
    public override void OnClicked()
    {
        base.OnClicked();
        GameEventSystem.Events.productClicked.Invoke(this);
        // Clicks beyond the predicted stock still raise productClicked but reserve nothing.
        if (WillBeAvailable() == false)
            return;
        PreConsumeItem();
        Hero.Instance.Inventory.ReserveSlot(new Inventory.ProductReservation(loot.product));
    }

    /// <summary>
    /// Left empty, so the base work sound is not played for product buttons.
    /// </summary>
    protected override void OnWorkStarting(GameButton gameButton)
    {
    }

    protected override void OnWorkFinished(GameButton theItemButton)
    {
        //if that's not me, no work for me to do
        if (theItemButton != this)
            return;
        if (result == null)
            Debug.LogWarning(theItemButton + " received a finish work event but has no Service to execute");
        else if (IsAvailable())
        {
            // The loot goes to the hero if the inventory has room or already holds a reservation
            // for this product; otherwise inventoryFull is raised and the stock is kept.
            if (Hero.Instance.Inventory.IsFull() == true && !Hero.Instance.Inventory.ContainsReservationFor(loot.product))
            {
                GameEventSystem.Events.inventoryFull.Invoke(loot.product);
            }
            else
            {
                loot.parentButton = this;
                loot.origin = LootObject.eLootOrigin.productButton;
                loot.Execute();
                ConsumeItem();
            }
        }
        // Resyncs the prediction with the real count after every finished work on this button,
        // dropping predicted use that did not happen.
        if (hasStock)
            predictedQuantity = CurrentQuantity;
    }

    public override bool CanHeroWorkOnButton(Hero hero)
    {
        if(!IsAvailable())
            return false;
        //if hero DOESN'T HAVE space in inventory, can't work.
        if (hero.Inventory.ContainsReservationFor(loot.product))
        {
            return true;
        }
        bool result = hero.Inventory.IsFull();
        if (result)
        {
            // The event is raised through DelayExec, while false is returned at once.
            MiveRix.MonoBehaviourExtensions.DelayExec(this, 0, () =>
            {
                GameEventSystem.Events.inventoryFull.Invoke(loot.product);
            });
        }
        return !result;
    }

    public override void SanityCheck()
    {
        base.SanityCheck();
        if (loot == null)
            Debug.LogError("ProductButton " + name + " has no loot");
    }
}
