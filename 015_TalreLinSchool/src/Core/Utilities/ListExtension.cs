using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// List helpers the tools call on their lists of valuables, pipes and objects.
/// </summary>
public static class ListExtension
{
    /// <summary>Removes the null entries, destroyed Unity objects included.</summary>
    public static void Clean<T>(this List<T> _list)
    {
        _list.RemoveAll(x => x == null || (x is UnityEngine.Object o && o == null));
    }

    public static void ApplyFunc<T>(this IEnumerable<T> _list, Action<T> _func)
    {
        foreach (T item in _list.ToList())
            _func(item);
    }

    public static List<GameObject> ToGameObject<T>(this IEnumerable<T> _list) where T : Component
    {
        return _list.Select(c => c.gameObject).ToList();
    }

    public static List<TOut> ConvertList<TIn, TOut>(this List<TIn> _list, Func<TIn, TOut> _convert)
    {
        return _list.Select(_convert).ToList();
    }
}
