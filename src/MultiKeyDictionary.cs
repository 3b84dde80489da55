/*
 * Two-level dictionary: reading the outer indexer adds an empty inner dictionary for a missing
 * key, so it never returns null, while the two-key ContainsKey checks without adding anything.
 */
using System.Collections.Generic;

public class MultiKeyDictionary<T1, T2, T3> : Dictionary<T1, Dictionary<T2, T3>>
{

    public new Dictionary<T2, T3> this[T1 key]
    {
        get
        {
            if (!ContainsKey(key))
            {
                Add(key, new Dictionary<T2, T3>());
            }
            Dictionary<T2, T3> element;
            TryGetValue(key, out element);
            return element;
        }
    }


    public bool ContainsKey(T1 key1, T2 key2)
    {
        Dictionary<T2, T3> element;
        TryGetValue(key1, out element);
        if (element == null)
        {
            return false;
        }

        return element.ContainsKey(key2);
    }
}
