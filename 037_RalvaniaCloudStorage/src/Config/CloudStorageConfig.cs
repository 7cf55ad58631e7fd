/*
 * Holds the auth token and one endpoint URI per staging phase as Unity-serialized inspector data.
 * Uri returns the endpoint for the phase selected in the inspector.
 */
using System;
using UnityEngine;

namespace Ralvania.CloudStorage.Config
{
	[Serializable]
	public class CloudStorageConfig : ICloudStorageConfig
	{
		public enum StagingPhase
		{
			Local = 0,
			Development = 1,
			Production = 2
		}

		[TextArea]
		[SerializeField] private string authToken;
		[SerializeField] private StagingPhase stagingPhase;
		[SerializeField] private string localUri;
		[SerializeField] private string developmentUri;
		[SerializeField] private string productionUri;

		public string Uri => GetUri(stagingPhase);
		public string AuthToken
		{
			get => authToken;
			set => authToken = value;
		}

		public string GetUri(StagingPhase stagingPhase)
		{
			switch (stagingPhase)
			{
				case StagingPhase.Development:
					return developmentUri;
				case StagingPhase.Production:
					return productionUri;
				// Local and any other value, such as an undefined number cast to StagingPhase,
				// fall back to localUri.
				case StagingPhase.Local:
				default:
					return localUri;
			}
		}
	}
}
