/// <summary>
/// Empty base class, with a generic subclass holding a public List of items.
/// </summary>
public class SimpleReorderableList
{
    
}

public class ReorderableList<T> : SimpleReorderableList
{
    public System.Collections.Generic.List<T> List;
}
