/*
 * Talks directly to a blob URI through UnityWebRequest, using Azure blob header conventions. Each
 * public method builds a request with BuildRequest, which applies the headers and the shared
 * timeout. It then attaches buffer handlers, awaits SendRequest and turns the response headers
 * into a lowercase-keyed metadata dictionary through GenerateMetadata. Both writes go through
 * PutRequest, which adds an MD5 of the payload, maps custom metadata to x-ms-meta- headers and
 * marks the blob as a block blob. Update and Delete send the caller's identifier as if-match, so
 * the request only applies while the blob still has that etag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.Net.Http;
using Ralvania.CloudStorage.Models;
using Ralvania.CloudStorage.Utilities;
using UnityEngine.Networking;

namespace Ralvania.CloudStorage.SasProvider
{
	public class BlobStorageService : IBlobStorageService
	{
		/// <summary>
		/// This is copied into UnityWebRequest.timeout on every request. Unity reads that value as
		/// seconds, and zero means no timeout.
		/// </summary>
		private readonly int timeout;

		public BlobStorageService(int timeout = 20)
		{
			this.timeout = timeout;
		}

		public async UniTask<UpdateResult> Create(CreateRequest create, Uri uri, IProgress<float> progress = null, CancellationToken cancellationToken = default(CancellationToken))
		{
			// The MD5 is computed over the whole payload before the upload starts, so the service
			// can check the body it receives.
			return await PutRequest(
				create.File, 
				create.ContentType, 
				create.Metadata, 
				uri, 
				new Dictionary<string, string> { { "content-md5", MD5Utility.CalculateBase64EncodedMD5(create.File) } }, 
				progress, 
				cancellationToken
			);
		}

		public async UniTask<ReadResult> Read(Uri uri, IProgress<float> progress = null, CancellationToken cancellationToken = default(CancellationToken))
		{
			var request = BuildRequest(UnityWebRequest.kHttpVerbGET, uri);
			// The buffer keeps the whole body in memory, and its data becomes ReadResult.File.
			request.downloadHandler = new DownloadHandlerBuffer();

			await SendRequest(request, progress, cancellationToken);

			return new ReadResult
			{
				File = request.downloadHandler.data,
				Metadata = GenerateMetadata(uri, request)
			};
		}

		public async UniTask<UpdateResult> Update(UpdateRequest update, Uri uri, IProgress<float> progress = null, CancellationToken cancellationToken = default(CancellationToken))
		{
			// Check if Identifier is null
			if (string.IsNullOrWhiteSpace(update.Identifier))
			{
				// Null, empty and whitespace-only identifiers are rejected before any network
				// work, because the identifier becomes the if-match header.
				throw new ArgumentNullException("Identifier can't be null.");
			}

			// The if-match header carries the etag the caller last read. When the blob has since
			// changed, the PUT fails and the failure surfaces through SendRequest.
			return await PutRequest(
				update.File, 
				update.ContentType, 
				update.Metadata, 
				uri, 
				new Dictionary<string, string> { { "if-match", update.Identifier }, { "content-md5", MD5Utility.CalculateBase64EncodedMD5(update.File) } }, 
				progress, 
				cancellationToken
			);
		}

		public async UniTask Delete(Uri uri, string identifier, IProgress<float> progress = null, CancellationToken cancellationToken = default(CancellationToken))
		{
			// Check if Identifier is null
			if (string.IsNullOrWhiteSpace(identifier))
			{
				throw new ArgumentNullException("identifier can't be null.");
			}

			// The if-match header makes the delete conditional on the blob still having this etag.
			var headers = new Dictionary<string, string>();
			headers.Add("if-match", identifier);

			var request = BuildRequest(UnityWebRequest.kHttpVerbDELETE, uri, headers);
			request.downloadHandler = new DownloadHandlerBuffer();

			await SendRequest(request, progress, cancellationToken);
		}

		public async UniTask<MetadataResult> GetMetadata(Uri uri, IProgress<float> progress = null, CancellationToken cancellationToken = default(CancellationToken))
		{
			var request = BuildRequest(UnityWebRequest.kHttpVerbHEAD, uri);
			// A HEAD response has no body, so only its headers feed the metadata.
			request.downloadHandler = new DownloadHandlerBuffer();

			await SendRequest(request, progress, cancellationToken);

			return new MetadataResult
			{
				Metadata = GenerateMetadata(uri, request)
			};
		}

		private async UniTask<UpdateResult> PutRequest(
			byte[] file, 
			string contentType, 
			IDictionary<string, string> metadata, 
			Uri uri, 
			Dictionary<string, string> headers = null, 
			IProgress<float> progress = null, 
			CancellationToken cancellationToken = default(CancellationToken))
		{
			if (string.IsNullOrWhiteSpace(contentType))
			{
				throw new ArgumentException("ContentType cannot be null or empty!");
			}

			// Extra headers are added to this dictionary below, so a fresh one is made when none
			// is passed.
			headers ??= new();
			metadata ??= new Dictionary<string, string>();

			foreach (var metadata_kvp in metadata)
			{
				// Any uppercase letter throws before a request is sent. For example, "Author"
				// throws, while "author" becomes the header x-ms-meta-author.
				if (metadata_kvp.Key.Any(char.IsUpper))
				{
					throw new InvalidOperationException($"Metadata KeyValuePair Key: \"{metadata_kvp.Key}\" contains uppercase letters! Metadata keys MUST be lowercase.");
				}
				headers.Add($"x-ms-meta-{metadata_kvp.Key}", metadata_kvp.Value);
			}

			// Azure requires the blob type on a Put Blob request.
			headers.Add("x-ms-blob-type", "BlockBlob");

			var request = BuildRequest(UnityWebRequest.kHttpVerbPUT, uri, headers);
			request.downloadHandler = new DownloadHandlerBuffer();
			request.uploadHandler = new UploadHandlerRaw(file) { contentType = contentType };

			await SendRequest(request, progress, cancellationToken);

			// AbsolutePath drops the query string, so the returned path carries no SAS signature.
			return new UpdateResult
			{
				PathToResource = uri.AbsolutePath,
				Metadata = GenerateMetadata(uri, request, metadata)
			};
		}

		private static IDictionary<string, string> GenerateMetadata(Uri uri, UnityWebRequest request, IDictionary<string, string> customMetadata = null)
		{
			// Both identifier and etag are read from the etag header, and a header missing from
			// the response yields a null value. The filename is the last path segment, e.g.
			// "/c/saves/slot1.json" gives "slot1.json".
			var metadata = new Dictionary<string, string>
			{
				{ "filename", System.IO.Path.GetFileName(uri.AbsolutePath) },
				{ "identifier", request.GetResponseHeader("etag")},
				{ "etag", request.GetResponseHeader("etag") },
				{ "createdon", request.GetResponseHeader("createdon") },
				{ "last-modified", request.GetResponseHeader("last-modified") },
				{ "content-md5", request.GetResponseHeader("content-md5") },
				{ "content-length", request.GetResponseHeader("content-length") }
			};

			// Response x-ms-meta- headers are applied first, then the caller's own metadata is
			// added on top.
			ApplyAdditionalRequestMetadata(metadata, request);

			if (customMetadata != null)
			{
				ApplyMetadata(metadata, customMetadata);
			}

			return metadata;
		}

		private static IDictionary<string, string> ApplyAdditionalRequestMetadata(IDictionary<string, string> metadata, UnityWebRequest request)
		{
			// Azure does some processing to metadata keys it gets so we need to expect lower case here
			const string prefix = "x-ms-meta-";

			// Filter out only the remaining x-ms-meta headers and then append them to the final metadata result.
			foreach (var metadata_kvp in request.GetResponseHeaders().Where(x => x.Key.Contains(prefix)))
			{
				// Stripping the prefix turns x-ms-meta-author into author. The indexer overwrites
				// any earlier entry that has the same key.
				metadata[metadata_kvp.Key.Substring(prefix.Length).ToLower()] = metadata_kvp.Value;
			}

			return metadata;
		}

		private static IDictionary<string, string> ApplyMetadata(IDictionary<string, string> metadata, IDictionary<string, string> additionalMetadata)
		{
			foreach (var metadata_kvp in additionalMetadata)
			{
				metadata.Add(metadata_kvp.Key.ToLower(), metadata_kvp.Value);
			}

			return metadata;
		}

		private UnityWebRequest BuildRequest(string method, Uri uri, Dictionary<string, string> headers = null)
		{
			var request = new UnityWebRequest(uri, method);
			headers ??= new Dictionary<string, string>();

			foreach (var headers_kvp in headers)
			{
				request.SetRequestHeader(headers_kvp.Key, headers_kvp.Value);
			}

			request.timeout = timeout;
			return request;
		}

		private async UniTask	SendRequest(UnityWebRequest request, IProgress<float> progress = null, CancellationToken cancellationToken = default(CancellationToken))
		{
			try
			{
				// Progress is reported and cancellation observed on the Update player loop. A
				// non-success result surfaces as UnityWebRequestException.
				await request
					.SendWebRequest()
					.ToUniTask(progress: progress, Cysharp.Threading.Tasks.PlayerLoopTiming.Update, cancellationToken);
			}
			catch (UnityWebRequestException e)
			{
				// ProtocolError (an HTTP error status) and DataProcessingError become backend
				// exceptions parsed from the response. ConnectionError becomes a network
				// exception.
				bool is_backend_exception = e.Result == UnityWebRequest.Result.ProtocolError || e.Result == UnityWebRequest.Result.DataProcessingError;
				bool is_network_exception = e.Result == UnityWebRequest.Result.ConnectionError;
				if (is_backend_exception)
				{
					throw CloudStorageUtility.ParseBackendException(e);
				}
				if (is_network_exception)
				{
					throw new CloudStorageNetworkException(e.Message, e);
				}
				// Other results are rethrown unchanged with their original stack trace.
				throw;
			}
		}
	}
}
