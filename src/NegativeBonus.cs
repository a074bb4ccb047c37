/// <summary>
/// Float-valued bonus whose subclasses must also undo their effect through RevertBonus.
/// </summary>
public abstract class NegativeBonus : BonusWithValue<float>
{
    public abstract void RevertBonus(IUpgradable upgradable);
}
