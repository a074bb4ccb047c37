/*
 * An ingredient station that belongs to a CompoundAssembler and raises ingredientClicked when
 * clicked. Before the hero works on it, it checks the inventory for room, then leaves the final
 * choice to the assembler.
 */
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;
using UnityEngine.Audio;
using static ELRENOR.GameEventSystem;

public class IngredientButton : ItemButton
{
    [HideInInspector]
    public CompoundAssembler parentAssembler;

    private static bool _eventAlreadySent = false;

    protected override AudioMixerGroup audioMixerGroup
    {
        get { return ScriptableObjectSingleton<GameParameters>.Instance.ingredientsAMG; }
    }

    public override SFX onClickedSFX
    {
        get { return ScriptableObjectSingleton<GameParameters>.Instance.ingredientsClickSFX; }
    }

    public override void OnClicked()
    {
        base.OnClicked();
        Events.ingredientClicked.Invoke(this);
    }

    public override BaseParam[] CreateStateParams()
    {
        return new BaseParam[]
        {
            new WorkStateParam<IngredientButton>(this)
            {
                timedAnimation = workAnimation
            }
        };
    }

    public override bool CanHeroWorkOnButton(Hero hero)
    {
        if (!IsAvailable()) return false;

        var            inventory        = hero.Inventory;
        var            possibleProducts = parentAssembler.GetLootProductsOf(this);
        bool           canStillBring    = inventory.ContainsReservationFor(possibleProducts);
        // The hero is refused when the inventory is full and holds no reservation for any product
        // this ingredient feeds. The hero is also refused when every slot is full while such a
        // reservation exists.
        if ((inventory.IsFull() && !canStillBring) || (inventory.CountFullSlots() == inventory.GetSize() && canStillBring))
        {
            // The static flag is shared by every IngredientButton and cleared after a zero-delay
            // DelayExec, so several refusals in the same pass raise heroMistake once.
            if (!_eventAlreadySent)
            {
                _eventAlreadySent = true;
                Events.heroMistake.Invoke(this);

                MiveRix.MonoBehaviourExtensions.DelayExec(this, 0, () =>
                {
                    _eventAlreadySent = false;
                });
            }

            return false;
        }

        return parentAssembler.HeroWantsToWorkOnIngredient(this);
    }


}
