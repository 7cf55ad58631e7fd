// Stand-in additions for part 001 (account services): ModestTree members its files call.
// Written for this project from 001's callers.
using System.Collections.Generic;

namespace ModestTree
{
    public static partial class LinqExtensions
    {
        public static int IndexOf<T>(this IList<T> list, T item) => list.IndexOf(item);
    }
}
