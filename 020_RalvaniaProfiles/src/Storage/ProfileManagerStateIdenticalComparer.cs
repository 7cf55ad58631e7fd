/*
 * Stricter equality for manager states. Profiles are compared pairwise in order with
 * SameProfileAndData, and current and capacity must also match. The hash ignores profile contents,
 * so states that differ only in profile data share a bucket and are told apart by Equals.
 */
using System.Collections.Generic;
using System.Linq;

namespace Ralvania.Profiles.Storage
{
	public class ProfileManagerStateIdenticalComparer : IEqualityComparer<ProfileManagerState>
	{
		public bool Equals(ProfileManagerState x, ProfileManagerState y)
		{
			if (ReferenceEquals(x, y))
			{
				return true;
			}

			if (ReferenceEquals(x, null))
			{
				return false;
			}

			if (ReferenceEquals(y, null))
			{
				return false;
			}

			if (x.GetType() != y.GetType())
			{
				return false;
			}

			return x.profiles.SequenceEqual(y.profiles, comparer) && x.current == y.current && x.capacity == y.capacity;
		}

		public int GetHashCode(ProfileManagerState obj)
		{
			unchecked
			{
				// The hash uses the profile count, so equal states held in different lists
				// hash alike.
				var hashCode = obj.profiles != null ? obj.profiles.Count() : 0;
				hashCode = (hashCode * 397) ^ (obj.current != null ? obj.current.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ obj.capacity;
				return hashCode;
			}
		}

		private readonly SameProfileAndData comparer = new SameProfileAndData();
	}
}
