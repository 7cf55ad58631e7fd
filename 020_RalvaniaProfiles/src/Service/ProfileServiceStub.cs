/*
 * In-memory IProfileService that keeps profiles in a public list and waits a fixed delay before
 * every operation, so callers see asynchronous timing without a server. Each call first awaits
 * EmulateDelay, which honours the cancellation token, and only then reads or changes the list. A
 * missing profile makes Delete, Update and Get throw ArgumentException, while Create has no
 * failure path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Ralvania.Profiles.Service
{
	[Serializable]
	public class ProfileServiceStub : IProfileService
	{
		/// <summary>
		/// Delay in seconds for constructors given no delay argument. Both constructors overwrite
		/// the 0.25 initialiser below with either this value or the one passed.
		/// </summary>
		private const float defaultDelay = 0.1f;

		public List<Profile>
			profiles;

		public float
			delay = 0.25f;

		public ProfileServiceStub(float delay = defaultDelay)
		{
			this.delay = delay;
			profiles = new List<Profile>();
		}

		public ProfileServiceStub(IEnumerable<Profile> profiles, float delay = defaultDelay)
		{
			this.delay = delay;
			// Copies the sequence into a new list, so later changes to the caller's collection are
			// not seen here.
			this.profiles = new List<Profile>(profiles);
		}

		public async UniTask<IProfile> Create(string nickname, CancellationToken cancellationToken = default)
		{
			await EmulateDelay(cancellationToken);
			// The id is the list count before adding, so with two stored profiles the new one gets
			// id "2".
			var profile = new Profile((profiles.Count).ToString(), nickname);
			profiles.Add(profile);
			return profile;
		}

		public async UniTask<IProfile> Delete(IProfile profile, CancellationToken cancellationToken = default)
		{
			await EmulateDelay(cancellationToken);

			if (profiles.FirstOrDefault(p => p.Id == profile.Id) == default)
			{
				throw new ArgumentException("This should be a status code");
			}

			// Removes every entry with that id, not just the first, and returns the argument that
			// was passed in.
			profiles.RemoveAll(p => p.Id == profile.Id);
			return profile;
		}

		public async UniTask<IProfile> Update(IProfile profile, CancellationToken cancellationToken = default)
		{
			await EmulateDelay(cancellationToken);
			// Matches using IProfile equality rather than by id, and only the nickname is copied
			// onto the stored instance.
			var profileInstance = profiles.FirstOrDefault(p => p.Equals(profile));

			if (profileInstance == default)
			{
				throw new ArgumentException("This should be a status code");
			}

			profileInstance.Nickname = profile.Nickname;
			return profile;
		}

		public async UniTask<IProfile> Get(string id, CancellationToken cancellationToken = default)
		{
			await EmulateDelay(cancellationToken);
			var profile = profiles.FirstOrDefault(p => p.Id == id);

			if (profile == default)
			{
				throw new ArgumentException("This should be a status code");
			}

			return profile;
		}

		private async Task EmulateDelay(CancellationToken cancellationToken)
		{
			// Cancelling the token ends the wait with UniTask's cancellation exception, before the
			// list is read or changed.
			await UniTask.Delay(TimeSpan.FromSeconds(delay), cancellationToken: cancellationToken);
		}

		public async UniTask<IEnumerable<IProfile>> GetProfiles(CancellationToken cancellationToken = default)
		{
			await EmulateDelay(cancellationToken);
			// Builds new Profile objects that carry only id and nickname, so editing them leaves
			// the stored list untouched.
			return profiles.Select(profile => new Profile(profile.Id, profile.Nickname)).ToList();
		}
	}
}
