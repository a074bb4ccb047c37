/// <summary>
/// Struct pairing a LootObject with an Inventory.Slot value.
/// </summary>
public struct LootAndInventorySlot
{
    public LootObject loot;
    public Inventory.Slot slot;
}
