/*
 * Contract for reading the auth token and the endpoint URI of each phase.
 */
using Cysharp.Threading.Tasks;

namespace Ralvania.CloudStorage.Config
{
	public interface ICloudStorageConfig
	{
		string AuthToken { get; }
		string Uri { get; }

		string GetUri(CloudStorageConfig.StagingPhase stagingPhase);
	}
}
