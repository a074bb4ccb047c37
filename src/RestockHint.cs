/*
 * Tells the player which restocker to use when an item button has run empty. Restock buttons and
 * self-cooking buttons are collected at the start of each shift. Consuming the last of an item
 * appends a hint that comes due after restockHintAppearanceDelay, while clicking an item that is
 * already empty inserts a backdated hint at the front that is due at once. Only the front hint
 * sets the timing and the button shown. A restock removes the hints for its item buttons and, if
 * that restocker had been hinted, the hints naming it too, hiding the hint when none remain.
 */
using System.Collections.Generic;
using System.Linq;
using ELRENOR;

public class RestockHint : GameHint
{
    public const int defaultPriority = 100;
    private List<SelfCookingItemButton> restockCookers = new List<SelfCookingItemButton>();
    protected List<RestockButton> restockButtons = new List<RestockButton>();
    protected List<Hint> futureHints = new List<Hint>();


    protected void OnStartOfShift(LevelComposition levelCompo)
    {
        restockButtons.Clear();
        // FindRestockerOfItem searches only these lists, which are refreshed each shift.
        restockButtons.AddRange(UnityEngine.Object.FindObjectsOfType<RestockButton>()); //FIND OBJECT OF TYPE = SLOW

        restockCookers.Clear();
        restockCookers.AddRange(UnityEngine.Object.FindObjectsOfType<SelfCookingItemButton>());

        futureHints.Clear();
    }


    public override void OnEnable() 
    {
        base.OnEnable();
        using (GameEventSystem.Context(this))
        {
            var events = GameEventSystem.Events;
            events.startOfShift.AddListener(OnStartOfShift);
            events.consumeItem.AddListener(OnConsumeItem);
            events.restock.AddListener(OnRestock);
            events.productClicked.AddListener(OnProductClicked);
            events.ingredientClicked.AddListener(OnIngredientClicked);
        }
    }

    void OnIngredientClicked(IngredientButton arg0)
    {
        CheckClickedButtonEmpty(arg0);
    }

    void OnProductClicked(ProductButton arg0)
    {
        CheckClickedButtonEmpty(arg0);
    }

    void CheckClickedButtonEmpty(ItemButton itemButton)
    {
        if (itemButton == null) return;
        if (itemButton.IsAvailable() == true) return;

        var restock = FindRestockerOfItem(itemButton);
        if (restock == null) return;

        // The start time is backdated by the delay, so showHintAtLevelTime equals now. At 30000
        // with a delay of 4000, it starts at 26000 and is due at 30000.
        var hint = new Hint(itemButton, restock, LevelScheduler.levelTime - GameParameters.Instance.restockHintAppearanceDelay); //subtract delay to show hint now (the hint is shown after the Valid method)
        // Inserted at the front so this hint is the one timed and shown ahead of hints for items
        // consumed earlier.
        futureHints.Insert(0, hint);
    }


    protected void OnConsumeItem(ItemButton itemButton)
    {
        // A hint is only queued when the consumption left the item unavailable.
        if (!itemButton || itemButton.IsAvailable()) return;

        var restock = FindRestockerOfItem(itemButton);
        if (restock == null) return;

        var hint = new Hint(itemButton, restock, LevelScheduler.levelTime);
        futureHints.Add(hint);
    }


    /// <summary>
    /// Plain restock buttons are searched first, then self-cooking buttons whose result type is
    /// restock. The first restock that lists the item wins, and null means the item has no
    /// restocker.
    /// </summary>
    protected Restock FindRestockerOfItem(ItemButton itemButton)
    {
        foreach (var restock in restockButtons)
        {
            if (restock.restock.itemButtons.Contains(itemButton)) return restock.restock;
        }

        foreach (var restock in restockCookers)
        {
            if (restock.resultType != SelfCookingItemButton.eCookingResult.restock) continue;

            if (restock.cookingToRestockItems.Any(o => o.restock.itemButtons.Contains(itemButton)))
            {
                return restock.cookingToRestockItems.First(o => o.restock.itemButtons.Contains(itemButton)).restock;
            }
        }

        return null;
    }


    public override int Priority => defaultPriority;
    protected override int showHintAtLevelTime
    {
        get
        {
            // Returns 0 when no hints are queued; WantToShowHint is false then anyway.
            if (futureHints.Count < 1) return 0;
            return futureHints[0].startedAtLevelTime + GameParameters.Instance.restockHintAppearanceDelay;
        }
    }


    protected void OnRestock(Restock restocker)
    {
        if (restocker == null) return;

        // This is checked before the removals below, which may take the matching hints out.
        bool wasInHints = false;
        foreach (var hint in futureHints) //the restocked restocker was asked by a hint ?
        {
            if (hint.restocker == restocker)
            {
                wasInHints = true;
                break;
            }
        }

        foreach (var itemButton in restocker.itemButtons)
        {
            RemoveAllHintsContaining(itemButton);
        }

        // When this restocker was never hinted, no hide request is sent, even if the list is now
        // empty.
        if (!wasInHints) return;

        RemoveAllHintsContaining(restocker);

        if (WantToShowHint() == false) HintManager.Instance.RequestHideHint(this);
    }


    public override bool WantToShowHint()
    {
        return futureHints.Count > 0;
    }


    public override GameButton GetGameButtonHint()
    {
        if (futureHints.Count < 1) return null;
        return futureHints[0].restocker.parentButton;
    }


    /// <summary>
    /// Removes one matching hint and then calls itself again, since the foreach cannot continue
    /// after a removal. It stops when a pass finds no match.
    /// </summary>
    protected void RemoveAllHintsContaining(Restock restocker)
    {
        foreach(var hint in futureHints) 
        {
            if(hint.restocker == restocker) 
            {
                futureHints.Remove(hint);
                RemoveAllHintsContaining(restocker);
                return;
            }
        }
    }

    protected void RemoveAllHintsContaining(ItemButton itemButton) 
    {
        foreach (var hint in futureHints)
        {
            if(hint.emptyItemButton == itemButton) 
            {
                futureHints.Remove(hint);
                RemoveAllHintsContaining(itemButton);
                return;
            }
        }
    }


    /// <summary>
    /// A queued hint: the empty item, the restock that refills it, and the level time its delay
    /// counts from.
    /// </summary>
    protected class Hint 
    {
        public ItemButton emptyItemButton;
        public Restock restocker;
        public int startedAtLevelTime;

        public Hint(ItemButton emptyItemButton, Restock restocker, int startedAtLevelTime) 
        {
            this.emptyItemButton = emptyItemButton;
            this.restocker = restocker;
            this.startedAtLevelTime = startedAtLevelTime;
        }
    }
}
