/*
 * Builds one metadata cloud synchronizer per profile. Every Create call asks the trigger and
 * settings factories again, so each synchronizer gets whatever those factories return at that
 * moment, together with the shared cloud service.
 */
using System.Collections.Generic;
using Ralvania.CloudStorage;
using Ralvania.Synchronization;

namespace Ralvania.Profiles.Synchronization.Metadata
{
	public class ProfileDataSynchronizerFactory : IFactory<IProfile, ISynchronizer<IProfile>>
	{
		private readonly ICloudStorageServiceWithRefreshableToken cloud;
		private readonly string prefix;
		private readonly IFactory<IEnumerable<ISynchronizationTrigger>> triggerFactory;
		private readonly IFactory<CloudStorageSynchronizer.Settings> settingsFactory;

		public ProfileDataSynchronizerFactory(
			ICloudStorageServiceWithRefreshableToken cloud,
			IFactory<IEnumerable<ISynchronizationTrigger>> triggerFactory,
			IFactory<CloudStorageSynchronizer.Settings> settingsFactory)
		{
			this.cloud = cloud;
			this.triggerFactory = triggerFactory;
			this.settingsFactory = settingsFactory;
		}

		public ISynchronizer<IProfile> Create(IProfile profile)
		{
			return new ProfileMetadataCloudSynchronizer(
				profile,
				cloud,
				triggerFactory.Create(),
				settingsFactory.Create());
		}
	}
}
