/*
 * Compares themes by global position, name, index in chapter and chapter index, then compares
 * every session in order through the session comparer. Two themes are therefore equal only when
 * they sit at the same places and hold matching sessions.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TalreLin.School.Core.Curriculum.Comparers
{
    public class ThemeEqualityComparer : IEqualityComparer<IThemeInfo>
    {
        public bool Equals(IThemeInfo x, IThemeInfo y)
        {
            Debug.Log($"=> Checking theme {x?.Index}");
      
            if (ReferenceEquals(x, y)) return true;
            if (x is null) return false;
            if (y is null) return false;

            return x.RootIndex == y.RootIndex &&
                   x.Name == y.Name &&
                   x.Index == y.Index &&
                   x.ChapterIndex == y.ChapterIndex &&
                   x.Sessions.SequenceEqual(y.Sessions, new SessionInfoEqualityComparer());
        }

        /// <summary>
        /// Includes the number of sessions, so content-equal themes hash alike.
        /// </summary>
        public int GetHashCode(IThemeInfo obj)
        {
            unchecked
            {
                // RootIndex, Index and ChapterIndex are recomputed with IndexOf on each access, so
                // hashing scans both the curriculum's theme list and the chapter's theme list.
                var hashCode = obj.RootIndex;
                hashCode = (hashCode * 397) ^ (obj.Name != null ? obj.Name.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ obj.Index;
                hashCode = (hashCode * 397) ^ obj.ChapterIndex;
                hashCode = (hashCode * 397) ^ (obj.Sessions != null ? obj.Sessions.Count() : 0);
                return hashCode;
            }
        }
    }
}
