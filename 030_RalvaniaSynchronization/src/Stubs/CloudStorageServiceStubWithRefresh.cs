/*
 * Test storage service whose token can be broken and restored. InvalidateAuthToken saves the
 * current token and sets a placeholder, and RefreshToken puts the saved one back.
 */
using System.Threading;
using Ralvania.CloudStorage.Stubs;
using Cysharp.Threading.Tasks;

namespace Ralvania.Synchronization.Stubs
{
	public class CloudStorageServiceStubWithRefresh : CloudStorageServiceStub, ICloudStorageServiceWithRefreshableToken
	{
		private string authTokenOriginal;
		public void InvalidateAuthToken()
		{
			authTokenOriginal = AuthToken;
			AuthToken = "invalid";
		}

		public CloudStorageServiceStubWithRefresh(string authToken, INetworkStub networkStub, ICloudStorageStub storageStub) : base(authToken, networkStub, storageStub)
		{
		}

		/// <summary>
		/// Without an earlier InvalidateAuthToken the saved token is null, and it is still
		/// assigned.
		/// </summary>
		public UniTask RefreshToken(CancellationToken cancellationToken)
		{
			AuthToken = authTokenOriginal;
			return UniTask.CompletedTask;
		}
	}
}
