/*
 * Requests an SasResult for one resource path, with one method for each kind of access (read,
 * create, write and delete), and lists metadata for everything stored. Calls are asynchronous, can
 * report progress and accept cancellation.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using Ralvania.CloudStorage.Models;

namespace Ralvania.CloudStorage.SasProvider
{
	public interface ISasProviderService
	{
		UniTask<SasResult> RequestReadAccess(string resourcePath, IProgress<float> progress = default, CancellationToken cancellationToken = default);
		UniTask<SasResult> RequestCreateAccess(string resourcePath, IProgress<float> progress = default, CancellationToken cancellationToken = default);
		UniTask<SasResult> RequestWriteAccess(string resourcePath, IProgress<float> progress = default, CancellationToken cancellationToken = default);
		UniTask<SasResult> RequestDeleteAccess(string resourcePath, IProgress<float> progress = default, CancellationToken cancellationToken = default);
		UniTask<MetadataListResult> ListAll(IProgress<float> progress = default, CancellationToken cancellationToken = default);
	}
}
