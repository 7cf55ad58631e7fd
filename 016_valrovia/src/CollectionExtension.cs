using System;
using System.Collections.Generic;

/// <summary>
/// Collection helpers.
/// </summary>
public static class CollectionExtension
{
    /// <summary>Adds every item of _items to the list, each one passed through _func first.</summary>
    public static void AddRange<TIn, TOut, TList>(this List<TList> _list, Func<TIn, TOut> _func, IEnumerable<TIn> _items) where TOut : TList
    {
        foreach (TIn item in _items)
            _list.Add(_func(item));
    }
}
