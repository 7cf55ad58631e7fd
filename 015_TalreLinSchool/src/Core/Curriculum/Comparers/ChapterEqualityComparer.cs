/*
 * Compares chapters by index and then by their themes in order, using the theme comparer. That
 * comparer goes on to sessions and activities, so one call walks the whole chapter subtree.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TalreLin.School.Core.Curriculum.Comparers
{
    public sealed class ChapterEqualityComparer : IEqualityComparer<IChapterInfo>
    {
        public bool Equals(IChapterInfo x, IChapterInfo y)
        {
            // Logs before the null checks.
            Debug.Log($"> Checking chapter {x?.Index}");
            
            if (ReferenceEquals(x, y)) return true;
            if (x is null) return false;
            if (y is null) return false;
            return x.Index == y.Index && 
                   x.Themes.SequenceEqual(y.Themes, new ThemeEqualityComparer());
        }

        public int GetHashCode(IChapterInfo obj)
        {
            unchecked
            {
                // The hash depends on Index alone, so chapter index 2 hashes to 794 whatever its
                // themes hold.
                return obj.Index * 397;
            }
        }
    }
}
