/*
 * Storage operations addressed by a full Uri instead of a resource path, matching
 * ICloudStorageService but without listing. The SAS demo passes an implementation of it into
 * CloudStorageSasService together with an ISasProviderService.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using Ralvania.CloudStorage.Models;

namespace Ralvania.CloudStorage.SasProvider
{
	public interface IBlobStorageService
	{
		UniTask<UpdateResult> Create(CreateRequest create, Uri uri, IProgress<float> progress = default, CancellationToken cancellationToken = default);
		UniTask<ReadResult> Read(Uri uri, IProgress<float> progress = default, CancellationToken cancellationToken = default);
		UniTask<UpdateResult> Update(UpdateRequest update, Uri uri, IProgress<float> progress = default, CancellationToken cancellationToken = default);
		UniTask Delete(Uri uri, string identifier, IProgress<float> progress = default,
			CancellationToken cancellationToken = default);
		UniTask<MetadataResult> GetMetadata(Uri uri, IProgress<float> progress = default, CancellationToken cancellationToken = default);
	}
}
