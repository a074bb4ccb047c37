/// <summary>
/// Struct pairing an ItemButton with an integer count.
/// </summary>
public struct ItemButtonRestock
{
    public ItemButton button;
    public int count;
}
