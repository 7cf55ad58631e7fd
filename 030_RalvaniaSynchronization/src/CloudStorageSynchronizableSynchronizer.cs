/*
 * Adapts an ISynchronizable into a concrete cloud storage synchronizer. The remote path, local
 * existence check, local read and local write are forwarded to the wrapped object, and its
 * triggers are handed to the base constructor. Subclasses only need to supply the outdated-client
 * handler.
 */
using System.Threading;
using UnityEngine;

namespace Ralvania.Synchronization
{
	public abstract class CloudStorageSynchronizableSynchronizer : CloudStorageSynchronizer
	{
		private ISynchronizable Synchronizable { get; }

		/// <summary>
		/// Uses a fresh default Settings, so the pause durations are 5000 and 15000 ms and the
		/// debug color is random.
		/// </summary>
		protected CloudStorageSynchronizableSynchronizer(ISynchronizable synchronizable, ICloudStorageServiceWithRefreshableToken cloudStorageService) : this(synchronizable, cloudStorageService, new Settings())
		{
		}
		
		protected CloudStorageSynchronizableSynchronizer(ISynchronizable synchronizable, ICloudStorageServiceWithRefreshableToken cloudStorageService, Settings settings) : base(cloudStorageService, synchronizable.Triggers, settings)
		{
			Synchronizable = synchronizable;
		}

		/// <summary>
		/// Appends the wrapped object's text so log lines show which synchronizable they concern.
		/// </summary>
		public override string ToString() => $"{base.ToString()}({Synchronizable})";

		public override string RemoteResourcePath => Synchronizable.RemoteResourcePath;

		public override bool LocalExists() => Synchronizable.LocalExists();
		public override Cysharp.Threading.Tasks.UniTask SetLocal(ICommit commit, CancellationToken cancellationToken) => Synchronizable.SetLocal(commit, cancellationToken);
		public override ICommit GetLocal() => Synchronizable.GetLocal();
	}
}
