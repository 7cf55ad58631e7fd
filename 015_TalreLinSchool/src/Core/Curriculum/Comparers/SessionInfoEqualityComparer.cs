/*
 * Matches two sessions by name and position rather than by reference. Neighbours are compared only
 * by their index within their own theme. The comparer also checks chapter and theme indexes, the
 * human path, several activity counts, global and in-chapter positions, and finally each activity
 * through the activity comparer. Most of these values are worked out by walking the curriculum
 * lists, so one Equals call performs several scans.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TalreLin.School.Core.Curriculum.Comparers
{
    public class SessionInfoEqualityComparer : IEqualityComparer<ISessionInfo>
    {
        public bool Equals(ISessionInfo x, ISessionInfo y)
        {
            Debug.Log("==> Checking session " + x?.Name);
      
            if (ReferenceEquals(x, y)) return true;
            if (x is null) return false;
            if (y is null) return false;

            // Each count filters and re-enumerates the session's activities. The trackable counts
            // rely on IsTrackable, which leaves out books, materials and activities with tracking
            // disabled.
            return x.Name == y.Name &&
                   x.GetPrevious()?.GetIndex() == y.GetPrevious()?.GetIndex() &&
                   x.GetNext()?.GetIndex() == y.GetNext()?.GetIndex() &&
                   x.Theme.Chapter.Index == y.Theme.Chapter.Index &&
                   x.GetHumanIndexPath() == y.GetHumanIndexPath() &&
                   x.Theme.Index == y.Theme.Index &&
                   x.GetIntermediateActivities().Count() == y.GetIntermediateActivities().Count() &&
                   x.GetTrackableBasicActivities().Count() == y.GetTrackableBasicActivities().Count() &&
                   x.GetTrackableIntermediateActivities().Count() == y.GetTrackableIntermediateActivities().Count() &&
                   x.GetTrackableActivities().Count() == y.GetTrackableActivities().Count() &&
                   x.GetGlobalIndex() == y.GetGlobalIndex() &&
                   x.Index == y.Index &&
                   x.GetIndexInChapter() == y.GetIndexInChapter() &&
                   x.Activities.SequenceEqual(y.Activities, new ActivityInfoEqualityComparer());
        }

        /// <summary>
        /// Mixes the activity count and chapter index into the hash.
        /// </summary>
        public int GetHashCode(ISessionInfo obj)
        {
            // The seed is the activity count, so three activities give 3 before the name and
            // indexes are folded in. Every value mixed in here is also required to match by
            // Equals.
            unchecked
            {
                var hashCode = (obj.Activities != null ? obj.Activities.Count() : 0);
                hashCode = (hashCode * 397) ^ (obj.Name != null ? obj.Name.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ obj.Theme.Chapter.Index;
                hashCode = (hashCode * 397) ^ obj.Index;
                hashCode = (hashCode * 397) ^ obj.Theme.Index;
                hashCode = (hashCode * 397) ^ obj.Index;
                return hashCode;
            }
        }
    }
}
