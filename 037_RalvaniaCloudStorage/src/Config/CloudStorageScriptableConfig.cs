/*
 * Wraps a serialized CloudStorageConfig in a ScriptableObject asset, so one set of endpoint and
 * token settings can be shared, and forwards every member to it.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Ralvania.CloudStorage.Config
{
	[CreateAssetMenu(fileName = "CloudStorageConfig", menuName = "Ralvania/CloudStorage/Config")]
	public class CloudStorageScriptableConfig : ScriptableObject, ICloudStorageConfig
	{
		[SerializeField] private CloudStorageConfig config;
		public string AuthToken => config.AuthToken;
		public string Uri => config.Uri;

		public string GetUri(CloudStorageConfig.StagingPhase stagingPhase) => config.GetUri(stagingPhase);
	}
}
