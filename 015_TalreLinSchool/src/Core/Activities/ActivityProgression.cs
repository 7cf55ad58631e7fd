/*
 * Serializable base record of an activity's saved name, stars and time, with value equality. Times
 * count as equal within Mathf.Approximately instead of exactly.
 */
using System;
using UnityEngine;

namespace TalreLin.School.Core.Activities
{
    [Serializable]
    public class ActivityProgression: IEquatable<ActivityProgression>
    {
        public string name;
        public int stars;
        public float time;

        public bool Equals(ActivityProgression other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            return name == other.name
                   &&stars == other.stars
                   && Mathf.Approximately(time, other.time);
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // An exact type match is required, so a subclass instance never equals a base instance
            // here.
            if (obj.GetType() != GetType()) return false;
            return Equals((ActivityProgression) obj);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiply-and-xor wrap around on overflow instead of throwing.
            unchecked
            {
                return ((name != null ? name.GetHashCode() : 0) * 397 ^ stars) * 397 ^ time.GetHashCode();
            }
        }
    }
}
