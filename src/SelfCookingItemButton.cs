/*
 * Cooker button that receives a cooking item announced through the cookingItemReady event,
 * animates it over from its source button, and cooks it for a set time. It then offers the hero
 * either a loot result or a restock result. Matching compares the incoming item's product with the
 * configured CookingToLoot or CookingToRestock entries, and the index of the matching entry also
 * drives the animator's index parameter. The isCooking, isReady and isDecayed flags, together with
 * currentCookingProcess, form a small state machine. OnCookingItemReady starts cooking, the
 * SelfCooking coroutine moves the item to ready and optionally to decayed, an accepted click stops
 * that coroutine, and OnWorkFinished executes the result and empties the button.
 */
using ELRENOR;
using ELRENOR.Core;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;

public class SelfCookingItemButton : ItemButtonWithResult
{
    /// <summary>
    /// When set, ShowButton still toggles the hitbox but leaves the object's visibility alone.
    /// </summary>
    [SerializeField] private bool alwaysVisible = default;

    [ELRENOR.ConditionalHide("decays", true)] public int decayDuration = 1500;
    [ELRENOR.ConditionalHide("decays", true)] public int readyDuration = 3000;

    protected bool isCooking = false;
    protected bool isDecayed = false;
    protected bool isReady = false;

    [HeaderAttribute("SFX")]

    [SerializeField] private SFX onCookingSFX = default;
    [SerializeField] private SFX onReadySFX = default;
    [SerializeField] private SFX onDecaySFX = default;

    protected Animator myAnimator;

    /// <summary>
    /// Yields the current loot only for loot-type cookers that have a CookingToLoot in progress;
    /// restock cookers and idle cookers give null.
    /// </summary>
    public override ServiceResult result => resultType == eCookingResult.loot && currentCookingProcess is CookingToLoot ? (currentCookingProcess as CookingToLoot).loot : null;

    /// <summary>
    /// The AnchorRef attribute names ConditionnalHideClockPoint and clockIcon below as strings, so
    /// those methods must keep their names.
    /// </summary>
    [Tooltip("Position of the decay clock.")]
    [AnchorRef("ConditionnalHideClockPoint", iconNameFunction = "clockIcon", maxCount = 1)]
    public AnchorReference clockPoint;

    [Sirenix.OdinInspector.ShowIfAttribute("resultType", eCookingResult.loot)]
    public CookingToLoot[] cookingToLootItems;

    [Sirenix.OdinInspector.ShowIfAttribute("resultType", eCookingResult.restock)]
    public CookingToRestock[] cookingToRestockItems;
    public enum eCookingResult
    {
        restock,
        loot
    }

    public eCookingResult resultType = eCookingResult.loot;

    [Tooltip("Wether the product decays or not if the player doesn't stop the timer in time")]
    public bool decays = false;

    [Tooltip("Time it takes for the item to self cook when arrived at this Button (in milliseconds).")]
    public int selfCookingDuration = 1500;

    [Space(6f)]
    [Tooltip("Time it takes for the item to transit between the Cooker and this Button (in milliseconds).")]
    public int transitionDuration = 200;
    [Tooltip("How much the object should move up when transitioning to its final position")]
    public float transitionUpFactor = 1f;

    /// <summary>
    /// Quantity expected to remain once every accepted click has been worked off. PreConsumeItem
    /// lowers it on each click, OnWorkFinished resets it after cooking, and OnClicked refuses
    /// further clicks once it reaches zero while stock remains.
    /// </summary>
    private int _quantityAfterClick = 0;

    /// <summary>
    /// Level time at which the current cook began, copied from LevelScheduler.levelTime in
    /// StartSelfCooking.
    /// </summary>
    public int selfCookingStartTimeInLevel = 0;

    /// <summary>
    /// Maps one incoming cooking item, matched by its product, to a result; the subclasses differ
    /// in the result type they wrap.
    /// </summary>
    [System.Serializable]
    public abstract class CookingProcess
    {
        public CookingItem cookingItem;
        public Sprite overrideTransitionSprite;

        public abstract void SetLootOrigin(LootObject.eLootOrigin origin);
        public abstract void SetParentButton(ItemButton parentButton);
        public abstract ServiceResult GetResult();
    }

    [Serializable]
    public class CookingToLoot : CookingProcess
    {
        public LootObject loot;

        public override void SetLootOrigin(LootObject.eLootOrigin origin)
        {
            loot.origin = origin;
        }
        public override void SetParentButton(ItemButton parentButton)
        {
            loot.parentButton = parentButton;
        }

        public override ServiceResult GetResult()
        {
            return loot;
        }
    }

    [Serializable]
    public class CookingToRestock : CookingProcess
    {
        public Restock restock;

        /// <summary>
        /// Restock results have no loot origin, so there is nothing to set.
        /// </summary>
        public override void SetLootOrigin(LootObject.eLootOrigin origin)
        {
        }

        public override void SetParentButton(ItemButton parentButton)
        {
            restock.parentButton = parentButton;
        }

        public override ServiceResult GetResult()
        {
            return restock;
        }
    }

    private bool brokenByChallenge = false;

    private Sprite initialSprite = null;

    private SpriteRenderer _spriteRenderer;
    public SpriteRenderer SpriteRenderer
    {
        get
        {
            if(_spriteRenderer == null)
            {
                _spriteRenderer = GetComponent<SpriteRenderer>();
            }
            return _spriteRenderer;
        }
    }

    /// <summary>
    /// Caches the animator and the resting sprite; initialSprite is restored whenever the button
    /// empties or decays.
    /// </summary>
    protected new void Awake()
    {
        myAnimator = GetComponent<Animator>();
        initialSprite = SpriteRenderer.sprite;
    }

    protected override AudioMixerGroup audioMixerGroup => ScriptableObjectSingleton<GameParameters>.Instance.cookersAMG;

    public override SFX onClickedSFX => ScriptableObjectSingleton<GameParameters>.Instance.cookersClickSFX;

    protected override void OnEnable()
    {
        // Reset every enable so a cooker disabled mid-cook does not come back stuck in a cooking,
        // ready or decayed state, or holding its old process.
        isCooking = isDecayed = isReady = false;
        currentCookingProcess = null;
        using (GameEventSystem.Context(this))
        {
            GameEventSystem.Events.cookingItemReady.AddListener(OnCookingItemReady);
        }

        // A cooker starts hidden unless it has stock and a positive initial quantity.
        if (!hasStock || initialQuantity <= 0)
        {
            ShowButton(false);
        }

        base.OnEnable();
        // Each configured restock and loot entry gets this button as its parentButton before any
        // result is executed.
        foreach (var c in cookingToRestockItems)
        {
            c.restock.parentButton = this;
        }

        foreach (var c in cookingToLootItems)
        {
            c.loot.parentButton = this;
        }
    }

    protected override void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    public virtual bool ResultIsLoot()
    {
        return resultType == eCookingResult.loot;
    }
    public virtual bool ResultIsRestock()
    {
        return resultType == eCookingResult.restock;
    }

    public virtual bool ConditionnalHideClockPoint()
    {
        return decays;
    }

    public virtual string clockIcon()
    {
        return "clockIcon";
    }

    public override void OnClicked()
    {
        if (isCooking || isDecayed)
        {
            return;
        }

        // While stock remains, a click is refused once earlier accepted clicks have claimed it
        // all. Example: quantity 2 and _quantityAfterClick 0 after two clicks refuses a third.
        if (IsAvailable() && _quantityAfterClick <= 0)
        {
            return;
        }

        // With nothing in stock, only a freshly cooked ready item can be clicked.
        if (!IsAvailable() && !isReady)
        {
            return;
        }

        base.OnClicked();

        if (!CanHeroWorkOnButton(Hero.Instance))
        {
            return;
        }

        ELRENOR.GameEventSystem.Events.selfCookingItemButtonPressed.Invoke(this);

        if (resultType == eCookingResult.loot)
        {
            // A loot result reserves an inventory slot for the cooked product at click time,
            // before the hero's work finishes.
            Hero.Instance.Inventory.ReserveSlot(new Inventory.ProductReservation((currentCookingProcess as CookingToLoot).loot.product));
            PreConsumeItem();
        }

        // Stops the SelfCooking coroutine, so a ready item clicked in time never reaches the decay
        // step.
        StopAllCoroutines();
    }

    public override BaseParam[] CreateStateParams()
    {
        return new BaseParam[]
        {
            new WorkStateParam<SelfCookingItemButton>(this)
            {
                timedAnimation = workAnimation
            }
        };
    }

    /// <summary>
    /// Fills process and its index in the array that matches resultType. When no entry matches,
    /// process stays null and Array.IndexOf gives -1.
    /// </summary>
    public void GetCookingProcess(LootObject cookingItem, ref CookingProcess process, ref int cookingProcessIndex)
    {
        if (resultType == eCookingResult.loot)
        {
            process = CookingToLootForItem(cookingItem);
            cookingProcessIndex = System.Array.IndexOf(cookingToLootItems, process);
        }
        if (resultType == eCookingResult.restock)
        {
            process = CookinToRestockForItem(cookingItem);
            cookingProcessIndex = System.Array.IndexOf(cookingToRestockItems, process);
        }
    }

    public override bool IsAvailable()
    {
        return CurrentQuantity > 0;
    }

    public override void ConsumeItem()
    {
        if (hasStock)
        {
            CurrentQuantity--;
        }
        else
        {
            CurrentQuantity = 0;
        }

        if (!IsAvailable())
        {
            // Emptying restores the sprite captured when cooking started, fires the took trigger
            // and hides the button.
            gameObject.GetComponent<SpriteRenderer>().sprite = initialSprite;
            myAnimator.SetTrigger("took");
            ShowButton(false);
        }
    }

    public override void PreConsumeItem()
    {
        if (hasStock)
        {
            _quantityAfterClick--;
        }
        else
        {
            _quantityAfterClick = -1;
        }
    }

    public bool CanCook()
    {
        if (brokenByChallenge) return false;

        if (isCooking || isDecayed || isReady) return false;
        if (currentCookingProcess != null) return false;

        return true;
    }

    public override bool CanHeroWorkOnButton(Hero hero)
    {
        if (!IsAvailable() && !isReady)
        {
            return false;
        }

        // A cooker with no process allows work; otherwise the pending result's CanExecute decides.
        return currentCookingProcess == null || currentCookingProcess.GetResult().CanExecute();
    }

    public bool CanLoot(Product product)
    {
        if (!product)
        {
            return false;
        }

        // Matches on the loot's output product through GetCookingToLoot, not on the incoming
        // cooking item.
        if (GetCookingToLoot(product) != null)
        {
            return true;
        }

        return false;
    }

    public void ChallengeBreak(bool value)
    {
        brokenByChallenge = value;
    }

    private CookingProcess currentCookingProcess;

    public void ChangeSpriteToCookingItem()
    {
        materialControler.GetSpriteRenderer().sprite = currentCookingProcess.cookingItem.product.sprite;
    }

    public void ChangeSpriteToCookedItem()
    {
        // For restock results the displayed sprite comes from the first item button the restock
        // refers to.
        if(resultType == eCookingResult.loot)
            materialControler.GetSpriteRenderer().sprite = CookingToLootForItem(currentCookingProcess.cookingItem).loot.product.sprite;
        else
            materialControler.GetSpriteRenderer().sprite = CookinToRestockForItem(currentCookingProcess.cookingItem).restock.itemButtons[0].GetSprite();
    }

    protected void OnCookingItemReady(LootObject cookingItem)
    {
        CookingProcess process = null;
        int cookingProcessIndex = -1;
        GetCookingProcess(cookingItem, ref process, ref cookingProcessIndex);

        // Every cooker receives the broadcast, and one with no entry for this product ignores it.
        if(process == null)
        {
            return;
        }

        // A matching cooker that is busy, broken by a challenge or still holding a process raises
        // a hero mistake instead of cooking.
        if (!CanCook())
        {
            GameEventSystem.Events.heroMistake.Invoke(this);
            return;
        }

        currentCookingProcess = process;
        ShowButton(false);

        // A temporary sprite object stands in for the item during its flight from the source
        // button. It is destroyed on arrival, which then starts the cook with the matched index.
        GameObject newGoGo = new GameObject("Cooking Item", new System.Type[] { typeof(SpriteRenderer) });
        Sprite spriteForTransition = currentCookingProcess.overrideTransitionSprite == null ? currentCookingProcess.cookingItem.product.sprite : currentCookingProcess.overrideTransitionSprite;
        newGoGo.GetComponent<SpriteRenderer>().sprite = spriteForTransition;

        // Index -1 is held during the transit and replaced by the process index once cooking
        // starts.
        myAnimator.SetInteger("index", -1);

        AutoSingleton<MoveTransformWithCMR>.Instance.MoveTransform(newGoGo.transform,
            cookingItem.parentButton.transform.position,
            transform.position, transitionDuration, transitionUpFactor,
            delegate
            {
                Destroy(newGoGo);
                StartSelfCooking(cookingProcessIndex);
            });
    }

    protected void StartSelfCooking(int cookingProcessIndex)
    {
        selfCookingStartTimeInLevel = LevelScheduler.levelTime;

        SFXSingletonPlayer.Instance.Play(onCookingSFX, audioMixerGroup);

        Debug.Log(("Setting animation index to " + cookingProcessIndex).InGreen());
        myAnimator.SetInteger("index", cookingProcessIndex);
        // Captures the sprite shown when cooking begins; ConsumeItem and the decay step restore
        // it.
        initialSprite = SpriteRenderer.sprite;
        
        GameEventSystem.Events.selfCookingStarted.Invoke(this);

        // isCooking is set only here, so during the transit CanCook is kept false by the non-null
        // currentCookingProcess alone.
        isCooking = true;
        MaterialControlerShowObject();

        StartCoroutine(SelfCooking());
    }

    protected IEnumerator SelfCooking()
    {
        if (selfCookingDuration > 0)
        {
            if (myAnimator)
            {
                myAnimator.SetTrigger("cooking");

                float duration = 0f;
                // Polls layer 0 for up to 12 frames, because the clip started by the cooking
                // trigger may not be reported on the frame the trigger is set.
                int security = 12;
                while (--security >= 0)
                {
                    AnimatorClipInfo[] clipInfo = myAnimator.GetCurrentAnimatorClipInfo(0);
                    if (clipInfo.Length > 0)
                    {
                        duration = clipInfo[0].clip.length;
                        break;
                    }
                    else
                    {
                        yield return null;
                    }
                }

                if (duration > 0f)
                {
                    // Ratio of clip length to cooking time, both in milliseconds. Example: a 1 s
                    // clip and selfCookingDuration 1500 give 1000 / 1500 ≈ 0.667.
                    float speed = (duration * 1000f) / selfCookingDuration;
                    myAnimator.SetFloat("cookingDuration", speed);
                }
            }
            yield return new WaitForDurationInLevel(selfCookingDuration);
        }

        // With selfCookingDuration at 0 or below, the item is ready at once and the animation
        // timing and wait are skipped.
        FinishSelfCooking();

        // Without decay the coroutine ends here, and the item stays ready until it is clicked.
        if (decays)
        {
            isCooking = false;
            isReady = true;
            yield return new WaitForDurationInLevel(readyDuration);

            // When the ready window runs out, quantity drops to 0 and isDecayed blocks clicks for
            // the rest of the decay time.
            CurrentQuantity = 0;
            isReady = false;
            isDecayed = true;
            myAnimator.SetTrigger("decay");
            SFXSingletonPlayer.Instance.Play(onDecaySFX, audioMixerGroup);
            yield return new WaitForDurationInLevel(decayDuration);

            // Only loot results announce the decay, with this button set as the loot's parent.
            if(currentCookingProcess is CookingToLoot && resultType == eCookingResult.loot)
            {
                CookingToLoot loot = currentCookingProcess as CookingToLoot;
                loot.loot.parentButton = this;
                GameEventSystem.Events.decay.Invoke(loot.loot);
            }

            gameObject.GetComponent<SpriteRenderer>().sprite = initialSprite;
            myAnimator.SetTrigger("reset");
            ShowButton(false);
            currentCookingProcess = null;
            isReady = isCooking = isDecayed = false; //to ensure the state is false
        }
    }

    protected void FinishSelfCooking()
    {
        ShowButton(true);

        isCooking = false;
        isReady = true;

        SFXSingletonPlayer.Instance.Play(onReadySFX, audioMixerGroup);
    }

    protected override void OnWorkFinished(GameButton theItemButton)
    {
        if (theItemButton != this)
        {
            return;
        }

        // The first collection after cooking fills the quantity: 1 without stock, maxQuantity with
        // stock. Example: maxQuantity 3 gives quantity 3 and _quantityAfterClick 2, and
        // ConsumeItem below leaves 2.
        if (isReady && CurrentQuantity == 0)
        {
            if (!hasStock)
            {
                CurrentQuantity = 1;
            }
            else
            {
                CurrentQuantity = maxQuantity;                
            }

            _quantityAfterClick = CurrentQuantity - 1;
        }

        if (IsAvailable())
        {
            ConsumeItem();

            if (currentCookingProcess.GetResult() != null)
            {
                currentCookingProcess.SetParentButton(this);
                currentCookingProcess.SetLootOrigin(LootObject.eLootOrigin.productButton);
                currentCookingProcess.GetResult().Execute();

                // Once the last unit is handed out, the cooker drops its process and ready flag so
                // CanCook accepts the next item.
                if (!IsAvailable())
                {
                    currentCookingProcess = null;
                    isReady = false;
                }
            }

            myAnimator.SetTrigger("reset");
            myAnimator.SetInteger("index", -1);
        }
    }

    protected void ShowButton(bool show)
    {
        EnableHitbox(show);
        if (!alwaysVisible)
        {
            MaterialControlerSetObjectVisibility(show);
        }
    }

    protected CookingToLoot GetCookingToLoot(Product product)
    {
        if (!product)
        {
            return null;
        }

        // Searches from the end by output product, so when several entries yield the same product,
        // the last one wins.
        for (int i = cookingToLootItems.Length; --i >= 0;)
        {
            if (cookingToLootItems[i].loot.product == product)
            {
                return cookingToLootItems[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Matches the incoming item's product and returns the first match. When none matches, it logs
    /// an error and returns null, which happens for every loot cooker that does not take a
    /// broadcast item.
    /// </summary>
    private CookingToLoot CookingToLootForItem(LootObject cookingItem)
    {
        CookingToLoot cookingToLoot = null;
        for(int i = 0; i < cookingToLootItems.Length; i++)
        {
            if (cookingToLootItems[i].cookingItem.product == cookingItem.product)
            {
                cookingToLoot = cookingToLootItems[i];
                break;
            }
        }
        if (cookingToLoot != null)
        {
            return cookingToLoot;
        }
        Debug.LogError("CookingToLoot was not found, be careful");
        return null;
    }

    /// <summary>
    /// Same input-product match for restock entries, but it returns null without logging when none
    /// matches.
    /// </summary>
    private CookingToRestock CookinToRestockForItem(LootObject cookingItem)
    {
        return cookingToRestockItems.FirstOrDefault(aCookToRestock => aCookToRestock.cookingItem.product == cookingItem.product);
    }
}
