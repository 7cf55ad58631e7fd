/*
 * Contract for the profile collection, adding change and selection events, a capacity, a current
 * profile, lookup by id, and state that can be read, set and observed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Ralvania.Profiles.Storage;
using VALROVIA.Core;

namespace Ralvania.Profiles
{
	public interface IProfileManager : ICollection<IProfile>, IStateable<ProfileManagerState>, IObservable<ProfileManagerState>
	{
		event ProfileHandler onAdded;
		event ProfileHandler onRemoved;
		event ProfileHandler onUpdated;
		event ProfileHandler onSelected;

		int Capacity { get; set; }
		IProfile Current { get; set; }

		void Update(IProfile profile);
		IProfile Get(string id);
	}
}
