/*
 * Persists the profile manager's state under a storage key. Initialize loads before subscribing,
 * so the stored state is set on the manager before change notifications start being written back,
 * and every OnNext overwrites the stored value. When the key is absent, Load installs an empty
 * state. Dispose ends the subscription, and completion or error notifications are ignored.
 */
using System;
using VALROVIA.Core;
using VALROVIA.Persistence;

namespace Ralvania.Profiles.Storage
{
	public class ProfileManagerStorer : IDisposable, IObserver<ProfileManagerState>
	{
		[Serializable]
		public class Settings
		{
			/// <summary>
			/// The static key is read when each Settings object is built, so changing it later
			/// affects only Settings created afterwards.
			/// </summary>
			public string storageKey = ProfileManagerStorer.storageKey;
		}


		public static string storageKey = "profileManagerState";

		private readonly IStateable<ProfileManagerState> stateable;
		private readonly IObservable<ProfileManagerState> observable;
		private readonly IFullDataStorage storage;
		private readonly Settings settings;
		private IDisposable subscription;
	
		public ProfileManagerStorer(
			IStateable<ProfileManagerState> stateable,
			IObservable<ProfileManagerState> observable,
			IFullDataStorage storage,
			Settings settings = default)
		{
			this.stateable = stateable;
			this.observable = observable;
			this.storage = storage;
			this.settings = settings ?? new Settings();
		}

		public string StorageKey => settings.storageKey;

		public void Initialize()
		{
			Load();
			subscription = observable.Subscribe(this);
		}

		public void Load()
		{
			stateable.SetState(storage.HasKey(StorageKey)
				? storage.Get<ProfileManagerState>(StorageKey)
				: new ProfileManagerState());
		}

		private void Save(ProfileManagerState state)
		{
			storage.Set(StorageKey, state);
		}

		public void Save()
		{
			Save(stateable.GetState());
		}

		public void Dispose()
		{
			subscription?.Dispose();
		}

		public void OnCompleted()
		{
		}

		public void OnError(Exception error)
		{
		}

		public void OnNext(ProfileManagerState value)
		{
			storage.Set(StorageKey, value);
		}
	}
}
