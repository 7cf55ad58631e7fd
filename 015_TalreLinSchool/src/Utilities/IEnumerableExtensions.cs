/*
 * Builds a HashSet from a sequence, dropping duplicates by the given comparer or the default one
 * when null.
 */
using System.Collections.Generic;

namespace TalreLin.School.Utilities
{
    public static class IEnumerableExtensions
    {
        public static HashSet<T> ToHashSet<T>(this IEnumerable<T> source, IEqualityComparer<T> comparer = null)
        {
            return new HashSet<T>(source, comparer);
        }
    }
}
