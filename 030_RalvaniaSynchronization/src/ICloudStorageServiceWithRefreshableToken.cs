/*
 * Cloud storage service that can renew its auth token; the synchronizer calls RefreshToken when
 * recovering from a 401.
 */
using System.Threading;
using Ralvania.CloudStorage;
using Cysharp.Threading.Tasks;
using Ralvania.CloudStorage.Stubs;

namespace Ralvania.Synchronization
{
	public interface ICloudStorageServiceWithRefreshableToken : ICloudStorageService
	{
		UniTask RefreshToken(CancellationToken cancellationToken);
	}
}
