/*
 * One bar of a stat snapshot: a label and its integer count, with value equality over both.
 */
using System;

namespace TalreLin.School.Activities.StatSandbox.Storage
{
    [Serializable]
    public class StatSlot : IEquatable<StatSlot>
    {
        public StatLabel label;
        public int data;

        public bool Equals(StatSlot other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The static object.Equals handles null labels and otherwise calls StatLabel's Equals,
            // which compares encoded image, size and color index.
            return Equals(label, other.label) && data == other.data;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((StatSlot) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null label hashes as 0.
                return ((label != null ? label.GetHashCode() : 0) * 397) ^ data;
            }
        }
    }
}
