/*
 * Serializable snapshot of the profile manager: the stored profiles, the current profile as a
 * string, and the capacity.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ralvania.Profiles.Storage
{
	[System.Serializable]
	public class ProfileManagerState
	{
		[SerializeField]
		public List<Profile> profiles = new List<Profile>();

		[SerializeField]
		public string current = string.Empty;

		[SerializeField]
		public int capacity;

		/// <summary>
		/// Capacity is not copied, so this object keeps its own value.
		/// </summary>
		public void CopyFrom(ProfileManagerState state)
		{
			profiles.Clear();
			profiles.AddRange(state.profiles);
			current = state.current;
		}
	}
}
