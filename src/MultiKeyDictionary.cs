/*
 * Two-level dictionary: each outer key maps to an inner dictionary of second keys to values.
 */
using System.Collections.Generic;

public class MultiKeyDictionary<T1, T2, T3> : Dictionary<T1, Dictionary<T2, T3>>
{
    /// <summary>
    /// Reading an unknown outer key adds an empty inner dictionary and returns it.
    /// </summary>
    public new Dictionary<T2, T3> this[T1 key]
    {
        get
        {
            if (!ContainsKey(key))
            {
                Add(key, new Dictionary<T2, T3>());
            }
            TryGetValue(key, out Dictionary<T2, T3> result);
            return result;
        }
    }
    
    /// <summary>
    /// Checks both keys without adding any entry.
    /// </summary>
    public bool ContainsKey(T1 key1, T2 key2)
    {
        TryGetValue(key1, out var yes);
        if (yes == null)
            return false;
        return yes.ContainsKey(key2);
    }
}
