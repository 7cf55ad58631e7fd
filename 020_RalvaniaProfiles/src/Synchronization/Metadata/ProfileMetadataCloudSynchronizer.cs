/*
 * Keeps a profile's cloud metadata in step with cloud storage through the base
 * CloudStorageSynchronizer. The local side is a commit built from the profile: the metadata
 * entries that implement IProfileCloudMetadata, serialised to JSON bytes and stamped with a
 * last-modified time. Each internal update of the profile rebuilds that commit with a fresh time,
 * and SetLocal writes incoming commit data back onto the profile. GetLocal creates a commit on
 * first use, and LocalExists is always true.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Ralvania.CloudStorage;
using Ralvania.CloudStorage.Utilities;
using Ralvania.Synchronization;
using UnityEngine;

namespace Ralvania.Profiles.Synchronization.Metadata
{
	public class ProfileMetadataCloudSynchronizer : CloudStorageSynchronizer<IProfile>, System.IDisposable
	{
		public const string resourceName = "metadata";
		
		private ICommit commit;

		public override string RemoteResourcePath { get; }

		/// <summary>
		/// Margin added to the current UTC time when stamping a local change.
		/// </summary>
		public System.TimeSpan dateTimeEpsilon = System.TimeSpan.FromSeconds(60);

		[System.Serializable]
		private class ProfileCloudData
		{
			/// <summary>
			/// SerializeReference stores the entries with their concrete types, which
			/// interface-typed array elements need in order to round-trip through JsonUtility.
			/// </summary>
			[SerializeReference]
			private IProfileCloudMetadata[] data;

			public ProfileCloudData()
			{
			}

			public ProfileCloudData(IProfile profile)
			{
				data = profile.Metadata.OfType<IProfileCloudMetadata>().ToArray();
			}

			public IEnumerable<byte> ToBytes()
			{
				return EncodingUtility.GetBytes(JsonUtility.ToJson(this));
			}

			public static ProfileCloudData FromBytes(byte[] bytes)
			{
				return JsonUtility.FromJson<ProfileCloudData>(EncodingUtility.GetString(bytes));
			}

			public void ApplyTo(IProfile profile)
			{
				// Drops the local cloud entries and any null entries before adding the downloaded
				// ones, so other metadata kinds are kept and cloud entries are not duplicated.
				profile.Metadata.RemoveAll(metadata => metadata is IProfileCloudMetadata || metadata == default);
				profile.Metadata.AddRange(data.ToArray());
			}
		}

		/// <summary>
		/// Wraps a plain commit, taking data, metadata, equality and ordering from the inner one.
		/// </summary>
		private class Commit : ICommit
		{
			private readonly ICommit commit;

			private static IEnumerable<byte> GetData(IProfile profile)
			{
				return new ProfileCloudData(profile).ToBytes();
			}

			private static IDictionary<string, string> GetMetadata(System.DateTime dateTime)
			{
				// Invariant culture keeps the date text the same under every device locale, and
				// the format marker is fixed at 1.
				return new Dictionary<string, string>
				{
					{ "last-modified", dateTime.ToString(System.Globalization.CultureInfo.InvariantCulture) },
					{ "data_format_int", 1.ToString() },
					{ "app_version", Application.version }
				};
			}

			public Commit(ICommit commit)
			{
				this.commit = commit;
			}

			public Commit(IProfile profile, System.DateTime dateTime) :
				this(new Ralvania.Synchronization.Commit(GetData(profile), GetMetadata(dateTime)))
			{
			}

			public byte[] Data => commit.Data;

			public IDictionary<string, string> Metadata => commit.Metadata;

			public bool Equals(ICommit other)
			{
				return commit.Equals(other);
			}

			public int CompareTo(ICommit other)
			{
				return commit.CompareTo(other);
			}
		}

		public ProfileMetadataCloudSynchronizer(
			IProfile entity,
			ICloudStorageServiceWithRefreshableToken cloudStorageService,
			IEnumerable<ISynchronizationTrigger> triggers,
			Settings settings) :
			base(entity, cloudStorageService, triggers, settings)
		{
			// Subscribed for the synchronizer's lifetime; Dispose removes the handler.
			Entity.onInternalUpdate += OnUpdated;
			RemoteResourcePath = entity.GetCloudResourcePath(resourceName);
		}

		public override string ToString()
		{
			return $"{GetType().Name}[{Entity.Id}]";
		}

		public void Dispose()
		{
			base.Dispose();
			Entity.onInternalUpdate -= OnUpdated;
		}

		private void OnUpdated(IProfile profile)
		{
			// Picks a time at least 60 seconds past the local commit. A UtcNow of 12:00:00 gives
			// 12:01:00, but if the local commit says 12:05:00 the stamp becomes 12:06:00.
			var now = System.DateTime.UtcNow + dateTimeEpsilon;
			var lastModified = GetLocal().GetLastModifiedDateTime();
			now = now < lastModified ? lastModified + System.TimeSpan.FromSeconds(60) : now;

			this.commit = new Commit(profile, now);
		}

		public override UniTask SetLocal(ICommit commit,
			System.Threading.CancellationToken cancellationToken)
		{
			ProfileCloudData.FromBytes(commit.Data).ApplyTo(Entity);
			// Keeps the applied commit as the local one, so GetLocal returns it until the profile
			// updates again.
			this.commit = commit;
			return UniTask.CompletedTask;
		}

		public override ICommit GetLocal()
		{
			// With no commit yet, the first call stamps one with DateTime.MinValue, the earliest
			// possible time.
			return commit ??= new Commit(Entity, System.DateTime.MinValue);
		}

		public override bool LocalExists()
		{
			return true;
		}

		public override void OnOutdatedClientSynchronizationException()
		{
		}
	}
}
