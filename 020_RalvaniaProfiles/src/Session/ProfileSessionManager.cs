/*
 * Keeps one session per profile in a dictionary and follows the profile manager's add and remove
 * events to keep the map in step. Subclasses build each session in CreateProfileContext. Create
 * and Remove throw on a duplicate or absent profile, while the event handlers check first, so
 * repeated notifications do not throw.
 */
using System;
using System.Collections.Generic;

namespace Ralvania.Profiles.Session
{
	public abstract class ProfileSessionManager : IProfileSessionManager
	{
		protected readonly Dictionary<IProfile, IProfileSession>
			map = new Dictionary<IProfile, IProfileSession>();

		private readonly IProfileManager
			profileManager;

		protected ProfileSessionManager(IProfileManager profileManager)
		{
			this.profileManager = profileManager;
			this.profileManager.onAdded += OnProfileAdded;
			this.profileManager.onRemoved += OnProfileRemoved;

			// This runs inside the base constructor, so the subclass override is called before the
			// subclass constructor body has run.
			foreach (var profile in profileManager) Create(profile);
		}

		public IEnumerable<IProfileSession>
			Sessions => map.Values;

		protected abstract IProfileSession CreateProfileContext(
			IProfile profile);

		private void OnProfileAdded(IProfile profile)
		{
			this.GetOrCreate(profile);
		}

		private void OnProfileRemoved(IProfile profile)
		{
			if (this.TryGet(profile, out _)) Remove(profile);
		}

		public IProfileSession Create(IProfile profile)
		{
			if (this.TryGet(profile, out _))
				throw new InvalidOperationException($"{profile} already added");
			
			return map[profile] = CreateProfileContext(profile);
		}

		public void Remove(IProfile profile)
		{
			if (!this.TryGet(profile, out _))
				throw new InvalidOperationException($"{profile} not added");
			
			map.Remove(profile);
		}

		public void Dispose()
		{
			profileManager.onAdded -= OnProfileAdded;
			profileManager.onRemoved -= OnProfileRemoved;
			map.Clear();
		}
	}
}
