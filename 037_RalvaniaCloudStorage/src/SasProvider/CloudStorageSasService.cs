/*
 * Runs each storage operation in two steps. It first asks the SAS provider for a signed URI
 * granting the right kind of access to resourcePath, then performs the blob operation against that
 * URI. Read and GetMetadata use read access, while Create, Update and Delete use create, write and
 * delete access. The same progress reporter and cancellation token are passed to both steps.
 * Listing bypasses the blob service and goes to the provider alone.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.Net.Http;
using Ralvania.CloudStorage.Models;
using UnityEngine.Networking;

namespace Ralvania.CloudStorage.SasProvider
{
	public class CloudStorageSasService : ICloudStorageService
	{
		private readonly ISasProviderService sasProviderService;
		private readonly IBlobStorageService blobStorageService;

		public CloudStorageSasService(ISasProviderService sasProviderService, IBlobStorageService blobStorageService)
		{
			this.sasProviderService = sasProviderService;
			this.blobStorageService = blobStorageService;
		}
		
		public async UniTask<ReadResult> Read(string resourcePath, IProgress<float> progress = null, CancellationToken cancellationToken = default(CancellationToken))
		{
			// access.Token is the signed URI. If the provider call throws, no blob request is
			// sent.
			var access = await sasProviderService.RequestReadAccess(resourcePath, progress, cancellationToken);
			return await blobStorageService.Read(access.Token, progress, cancellationToken);
		}

		public async UniTask<UpdateResult> Create(CreateRequest create, string resourcePath, IProgress<float> progress = null, CancellationToken cancellationToken = default(CancellationToken))
		{
			var access = await sasProviderService.RequestCreateAccess(resourcePath, progress, cancellationToken);
			return await blobStorageService.Create(create, access.Token, progress, cancellationToken);
		}

		public async UniTask<UpdateResult> Update(UpdateRequest update, string resourcePath, IProgress<float> progress = null, CancellationToken cancellationToken = default(CancellationToken))
		{
			var access = await sasProviderService.RequestWriteAccess(resourcePath, progress, cancellationToken);
			return await blobStorageService.Update(update, access.Token, progress, cancellationToken);
		}

		public async UniTask<MetadataResult> GetMetadata(string resourcePath, IProgress<float> progress = null, CancellationToken cancellationToken = default(CancellationToken))
		{
			var access = await sasProviderService.RequestReadAccess(resourcePath, progress, cancellationToken);
			// A HEAD only reads the blob, so read access is enough for metadata.
			return await blobStorageService.GetMetadata(access.Token, progress, cancellationToken);
		}
		
		public async UniTask Delete(string resourcePath, string identifier, IProgress<float> progress = null, CancellationToken cancellationToken = default(CancellationToken))
		{
			var access = await sasProviderService.RequestDeleteAccess(resourcePath, progress, cancellationToken);
			// The identifier is only used by the blob step, as its if-match header, and is not
			// sent to the provider.
			await blobStorageService.Delete(access.Token, identifier, progress, cancellationToken);
		}
		
		/// <summary>
		/// The provider's listing is returned as is, without any per-blob request.
		/// </summary>
		public async UniTask<MetadataListResult> GetMetadataList(IProgress<float> progress = null, CancellationToken cancellationToken = default(CancellationToken)) => 
			await sasProviderService.ListAll(progress, cancellationToken);
	}
}
