/*
 * Decides whether two activity descriptions match by value, so curriculum trees built as separate
 * instances can be compared. The session comparer calls it for each activity in order. Equality
 * needs the same session name, activity name, configuration name, advancement type and tool type,
 * and the same achievements in the same sequence.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TalreLin.School.Core.Curriculum.Comparers
{
    public class ActivityInfoEqualityComparer : IEqualityComparer<IActivityInfo>
    {
        /// <summary>
        /// Compares by session name, so equal activities may sit in different curricula. The log
        /// call runs before the null checks.
        /// </summary>
        public bool Equals(IActivityInfo x, IActivityInfo y)
        {
            Debug.Log("===> Checking activity " + x?.FullyQualifiedName());
            if (ReferenceEquals(x, y)) return true;
            if (x is null) return false;
            if (y is null) return false;
            return x.Session.Name == y.Session.Name &&
                   x.Name == y.Name &&
                   x.ConfigurationName == y.ConfigurationName &&
                   x.AdvancementType == y.AdvancementType &&
                   x.ToolType == y.ToolType &&
                   x.Achievements.SequenceEqual(y.Achievements);
        }

        public int GetHashCode(IActivityInfo obj)
        {
            // Achievements count in Equals but not in the hash, so equal activities still hash
            // alike. The multiply-by-397 and xor chain can overflow, and unchecked makes it wrap
            // instead of throwing even in a checked build.
            unchecked
            {
                var hashCode = (obj.Session?.Name != null ? obj.Session.Name.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (obj.Name != null ? obj.Name.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (obj.ConfigurationName != null ? obj.ConfigurationName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (int) obj.AdvancementType;
                hashCode = (hashCode * 397) ^ (int) obj.ToolType;
                return hashCode;
            }
        }
    }
}
