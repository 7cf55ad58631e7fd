/*
 * Equality for manager states that compares profiles pairwise in list order with SameProfileId,
 * then compares current and capacity, so [a, b] and [b, a] differ. States of different runtime
 * types are never equal. The hash folds values by multiplying by 397 and XORing, wrapping on
 * overflow: two profile hashes h1 and h2 give (h1 * 397) ^ h2 before current and capacity are
 * mixed in.
 */
using System.Collections.Generic;
using System.Linq;

namespace Ralvania.Profiles.Storage
{
	public class ProfileManagerStateIdComparer : IEqualityComparer<ProfileManagerState>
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
				// The hash combines the profile ids the comparison looks at.
				var hashCode = 0;
				if (obj.profiles != null)
				{
					foreach (var profile in obj.profiles)
					{
						hashCode = (hashCode * 397) ^ comparer.GetHashCode(profile);
					}
				}
				hashCode = (hashCode * 397) ^ (obj.current != null ? obj.current.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ obj.capacity;
				return hashCode;
			}
		}

		private readonly SameProfileId comparer = new SameProfileId();
	}
}
