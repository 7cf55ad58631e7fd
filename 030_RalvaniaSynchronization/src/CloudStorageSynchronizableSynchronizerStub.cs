/*
 * Concrete synchronizer whose only added behavior is to raise a public callback when an
 * outdated-client exception is handled. A caller can observe that event without subclassing.
 */
using System;
using Ralvania.CloudStorage.Models;
using Ralvania.CloudStorage.Utilities;
using Ralvania.Synchronization.Triggers;
using Cysharp.Threading.Tasks;
using Ralvania.CloudStorage;
using UnityEngine;

namespace Ralvania.Synchronization
{
	public class CloudStorageSynchronizableSynchronizerStub : CloudStorageSynchronizableSynchronizer
	{
		/// <summary>
		/// Null is allowed; the event is then ignored.
		/// </summary>
		public Action OnOutdatedClientSynchronizationExceptionFired;

		public CloudStorageSynchronizableSynchronizerStub(ISynchronizable synchronizable, ICloudStorageServiceWithRefreshableToken cloudStorageService) : base(synchronizable, cloudStorageService)
		{
		}

		public CloudStorageSynchronizableSynchronizerStub(ISynchronizable synchronizable, ICloudStorageServiceWithRefreshableToken cloudStorageService, Settings settings) : base(synchronizable, cloudStorageService, settings)
		{
		}

		public override void OnOutdatedClientSynchronizationException()
		{
			// Runs synchronously inside SynchronizeState's catch, before Recover is returned.
			OnOutdatedClientSynchronizationExceptionFired?.Invoke();
		}
	}
}
