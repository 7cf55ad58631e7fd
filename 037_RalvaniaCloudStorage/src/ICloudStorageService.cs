/*
 * Storage contract for path-addressed create, read, update and delete, plus metadata for one
 * resource or for the whole store. Every call is asynchronous, can report progress and can be
 * cancelled.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using Ralvania.CloudStorage.Models;

namespace Ralvania.CloudStorage
{
	public interface ICloudStorageService
	{
		UniTask<UpdateResult> Create(CreateRequest create, string resourcePath, IProgress<float> progress = default, CancellationToken cancellationToken = default);
		UniTask<ReadResult> Read(string resourcePath, IProgress<float> progress = default, CancellationToken cancellationToken = default);
		UniTask<UpdateResult> Update(UpdateRequest update, string resourcePath, IProgress<float> progress = default, CancellationToken cancellationToken = default);
		/// <summary>
		/// The proxy implementation sends identifier as the hash of the file to remove.
		/// </summary>
		UniTask Delete(string resourcePath, string identifier, IProgress<float> progress = default, CancellationToken cancellationToken = default);
		UniTask<MetadataResult> GetMetadata(string resourcePath, IProgress<float> progress = default, CancellationToken cancellationToken = default);
		UniTask<MetadataListResult> GetMetadataList(IProgress<float> progress = default, CancellationToken cancellationToken = default);
	}
}
