/*
 * A station that turns its CookingItem into a product when the hero finishes working on it,
 * tracking a quantity and hiding itself when none is left. A click disables the hitbox and raises
 * cookerClicked. The work-start event sets preparingItem and starts the cooking sound. When work
 * finishes, the item is executed and one unit consumed only if preparingItem is still set. Loot
 * and decay events for the same product bring a stockless cooker back to quantity 1 and show it
 * again.
 */
using UnityEngine;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine.Audio;
using UnityEngine.Serialization;
using static ELRENOR.GameEventSystem;

public class CookerButton : ItemButtonWithResult
{
    public CookingItem cookingItem;

    /// <summary>
    /// Set when work starts on an available cooker and cleared when that work finishes. While it is
    /// true, CanHeroWorkOnButton refuses the hero.
    /// </summary>
    protected bool preparingItem;

    public override ServiceResult result
    {
        get { return cookingItem; }
    }

    protected override AudioMixerGroup audioMixerGroup
    {
        get { return ScriptableObjectSingleton<GameParameters>.Instance.cookersAMG; }
    }

    [SerializeField]
    private SFX _cookingSFX;
    public override SFX onClickedSFX
    {
        get { return ScriptableObjectSingleton<GameParameters>.Instance.cookersClickSFX; }
    }

    protected override void OnEnable()
    {
        preparingItem = false;
        using (Context(this))
        {
            var e = Events;
            e.workStarting.AddListener(OnHeroStartsWorking);
            e.loot.AddListener(OnCookingItemLooted);
            e.decay.AddListener(OnCookingItemDecayed);
        }

        if (hasStock && initialQuantity < 1) // No objects/products to make.
            ShowButton(false);
        cookingItem.parentButton = this;
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        UnregisterFromAllEvents(this);
    }

    public override void OnClicked()
    {
        base.OnClicked();
        if (hasStock && CurrentQuantity > 0)
            EnableHitbox(false);
        Events.cookerClicked.Invoke(this);
    }

    public override BaseParam[] CreateStateParams()
    {
        return new BaseParam[]
        {
            new WorkStateParam<CookerButton>(this)
            {
                timedAnimation = workAnimation
            }
        };
    }

    public override bool CanHeroWorkOnButton(Hero hero)
    {
        bool available = IsAvailable();
        // The full-inventory check comes first, so a full inventory raises inventoryFull even when
        // the cooker is unavailable or already busy.
        if(Hero.Instance.Inventory.IsFull())
        {
            Events.inventoryFull.Invoke(cookingItem.product);
            return false;
        }
        if(!available)
        {
            return false;
        }

        if(preparingItem)
        {
            return false;
        }
        return available;

    }

    public override bool IsAvailable()
    {
        return CurrentQuantity > 0;
    }

    public override void ConsumeItem()
    {
        // A stocked cooker loses one unit per use. A stockless one is single-use: it drops
        // straight to 0, then stays hidden until its product is looted or decays.
        if (hasStock)
        {
            CurrentQuantity--;
            Events.consumeItem.Invoke(this);
        }
        else
        {
            CurrentQuantity = 0;
        }

        if(IsAvailable() == false)
        {
            ShowButton(false);
        }
    }
    public override void SanityCheck() 
    {
        base.SanityCheck();

        if(cookingItem == null)
        {
            Debug.LogError("CookerButton " + name + " produces no CookingItem.");
        }
    }

    protected void OnHeroStartsWorking(GameButton button)
    {
        if (button != this)
            return;
        if (IsAvailable())
        {
            preparingItem = true;
        }

        if(_cookingSFX)
        {
            SFXSingletonPlayer.StaticPlay(_cookingSFX, audioMixerGroup);
        }
    }
    
    protected override void OnWorkFinished(GameButton button)
    {
        if (button != this)
            return;

        //Hero canceled his preparation
        if (!preparingItem)
            return;

        if (IsAvailable())
        {
            cookingItem.Execute();
            ConsumeItem();
        }
        preparingItem = false;
        
        if(SFXSingletonPlayer.StaticIsPlaying(_cookingSFX))
        {
            SFXSingletonPlayer.StaticStop(_cookingSFX);
        }
    }

    protected void OnCookingItemLooted(LootObject cookingItem)
    {
        if (this.cookingItem.product != cookingItem.product)
            return;

        // The cast assumes the looted item came from a SelfCookingItemButton; any other button
        // type throws InvalidCastException. While that button still has items, the cooker stays as
        // it is.
        SelfCookingItemButton looted = (SelfCookingItemButton)cookingItem.parentButton;
        if (looted.IsAvailable())
            return;

        if (!hasStock)
        {
            // Stocked cookers keep their count here, so they only reappear if units remain.
            CurrentQuantity = 1;
        }

        if (IsAvailable())
            ShowButton(true);
    }

    protected void ShowButton(bool show)
    {
        EnableHitbox(show);
        GetSpriteRenderer().enabled = show;
    }

    void OnCookingItemDecayed(LootObject arg0)
    {
        if (cookingItem.product != arg0.product)
            return;

        if (!hasStock)
        {
            CurrentQuantity = 1;
        }

        if (IsAvailable())
            ShowButton(true);
    }
}
