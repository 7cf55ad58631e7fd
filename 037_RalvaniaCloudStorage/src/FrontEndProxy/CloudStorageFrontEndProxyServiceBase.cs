/*
 * Implements ICloudStorageService over HTTP with UnityWebRequest, using the inherited BuildRequest
 * and SendRequest helpers and reading the JSON replies with Newtonsoft converters. Each call
 * builds a request for a path, attaches buffers, awaits the send and then decodes the buffered
 * text. Every returned metadata map, including each inventory entry of a list, gets an
 * "identifier" entry copied from "md5hash", so callers can rely on one key. Create only computes
 * an identifier and hands off to Update. Subclasses supply request headers by overriding
 * GetHeaders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using Cysharp.Threading.Tasks;
using Ralvania.CloudStorage.Models;
using Ralvania.CloudStorage.Utilities;
using Newtonsoft.Json;
using UnityEngine.Networking;

namespace Ralvania.CloudStorage.FrontEndProxy
{
	public abstract class CloudStorageFrontEndProxyServiceBase : Service, ICloudStorageService
	{
		private readonly string uri;
		/// <summary>
		/// Passed as the timeout of every request this class builds.
		/// </summary>
		private readonly int timeout;

		public override string StorageVersion => "v1/storage";

		protected CloudStorageFrontEndProxyServiceBase(string uri, int timeout = 20) : base(uri, timeout)
		{
			this.uri = uri;
			this.timeout = timeout;
		}

		public async UniTask<ReadResult> Read(string resourcePath, IProgress<float> progress = default, CancellationToken cancellationToken = default)
		{
			var request = BuildRequest(resourcePath, UnityWebRequest.kHttpVerbGET, timeout);
			// The reply body must be buffered, because it is read as text only after SendRequest
			// completes.
			request.downloadHandler = new DownloadHandlerBuffer();
			await SendRequest(request, progress, cancellationToken);
			var result = JsonConvert.DeserializeObject<ReadResult>(request.downloadHandler.text, new ReadResultConverter());
			
			// Copies md5hash into identifier, so the reply must contain an md5hash metadata entry.
			return result.PatchMD5HashIdentifier();
		}

		public async UniTask<UpdateResult> Create(CreateRequest create, string resourcePath, IProgress<float> progress, CancellationToken cancellationToken = default)
		{
			// The identifier is the Base64-encoded MD5 of the file bytes, so the same bytes always
			// give the same identifier.
			var updateRequest = new UpdateRequest()
			{
				Identifier = MD5Utility.CalculateBase64EncodedMD5(create.File),
				File = create.File,
				Metadata = create.Metadata
			};

			return await Update(updateRequest, resourcePath, progress, cancellationToken);
		}

		public async UniTask<UpdateResult> Update(UpdateRequest update, string resourcePath, IProgress<float> progress, CancellationToken cancellationToken = default)
		{
			// Keys are checked before any request is sent, and one uppercase character throws, so
			// "appVersion" is rejected and "app_version" is accepted. GetMetadata lowercases every
			// key it reads back, so a mixed-case key would not come back under the same name.
			foreach (var metadataPair in update.Metadata)
			{
				if (metadataPair.Key.Any(char.IsUpper))
				{
					throw new InvalidOperationException($"Metadata KeyValuePair Key: \"{metadataPair.Key}\" contains uppercase letters! Metadata keys MUST be lowercase.");
				}
			}
			var request = BuildRequest(resourcePath, UnityWebRequest.kHttpVerbPOST, timeout);
			// Newtonsoft writes the byte[] file as a Base64 string. The same identifier is sent
			// under both identifier and ETag.
			var uploadHandler = new UploadHandlerRaw(EncodingUtility.GetBytes(JsonConvert.SerializeObject(new
			{
				file = update.File,
				metadata = update.Metadata,
				identifier = update.Identifier,
				ETag = update.Identifier
			})))
			{
				contentType = "application/json"
			};

			request.downloadHandler = new DownloadHandlerBuffer();
			request.uploadHandler = uploadHandler;
			await SendRequest(request, progress, cancellationToken);
			var result = JsonConvert.DeserializeObject<UpdateResult>(request.downloadHandler.text, new UpdateResultConverter());

			return result.PatchMD5HashIdentifier();
		}

		public async UniTask<MetadataResult> GetMetadata(string resourcePath, IProgress<float> progress, CancellationToken cancellationToken = default)
		{
			// Because "meta/" already ends in a separator, "profile1/a.png" becomes
			// "meta/profile1/a.png". A rooted resourcePath such as "/x" replaces the prefix
			// entirely.
			var metadataRouteToCall = System.IO.Path.Combine("meta/", resourcePath);
			var request = BuildRequest(metadataRouteToCall, UnityWebRequest.kHttpVerbGET, timeout);
			request.downloadHandler = new DownloadHandlerBuffer();
			await SendRequest(request, progress, cancellationToken);

			var metadataString = request.downloadHandler.text;
			var metadata = new Dictionary<string, string>();
			// Keys are lowercased into a new dictionary. If two keys differ only in case, such as
			// "Md5Hash" and "md5hash", the later one overwrites the earlier.
			foreach (var item in JsonConvert.DeserializeObject<Dictionary<string, string>>(metadataString))
			{
				metadata[item.Key.ToLower()] = item.Value;
			}

			var metadataResult = new MetadataResult()
			{
				Metadata = metadata,
			};
			
			return metadataResult.PatchMD5HashIdentifier();
		}

		public async UniTask Delete(string resourcePath, string identifier, IProgress<float> progress = default, CancellationToken cancellationToken = default)
		{
			var request = BuildRequest(resourcePath, UnityWebRequest.kHttpVerbDELETE, timeout);
			// The hash of the file to delete travels in a JSON body on the DELETE request. No
			// download handler is attached, so the reply body is not read.
			var uploadHandler = new UploadHandlerRaw(EncodingUtility.GetBytes(JsonConvert.SerializeObject(new DeleteRequest()
			{
				Md5HashOfFileToDelete = identifier
			})))
			{
				contentType = "application/json"
			};

			request.uploadHandler = uploadHandler;
			// Passes default instead of the progress argument, so this call reports no progress.
			await SendRequest(request, default, cancellationToken);
		}

		public async UniTask<MetadataListResult> GetMetadataList(IProgress<float> progress = default, CancellationToken cancellationToken = default)
		{
			// An empty path addresses the storage root and lists every resource.
			var request = BuildRequest("", UnityWebRequest.kHttpVerbGET, timeout);
			request.downloadHandler = new DownloadHandlerBuffer();
			await SendRequest(request, progress, cancellationToken);

			var data = JsonConvert.DeserializeObject<MetadataListResult>(request.downloadHandler.text, new ListResultConverter());

			foreach (var inventoryMetadataResultPair in data.Inventory)
			{
				// The patch writes into each entry's Metadata dictionary, so the entries inside
				// data are updated even though the returned value is not kept.
				inventoryMetadataResultPair.Value.PatchMD5HashIdentifier();
			}
			
			return data;
		}
	}
}
