/*
 * Requests signed access URIs and the resource listing from a SAS provider backend, building on
 * the Service base class's BuildRequest, SendRequest and Timeout. Each kind of access is expressed
 * as an HTTP verb on the resource path: GET for read, POST for create, PUT for write and DELETE
 * for delete. The JSON reply is deserialized into a SasResult.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Ralvania.CloudStorage.Models;
using Cysharp.Threading.Tasks;
using TalreLin.Net.Http;
using Ralvania.CloudStorage.Utilities;
using Newtonsoft.Json;
using UnityEngine.Networking;

namespace Ralvania.CloudStorage.SasProvider
{
	public abstract class SasProviderService : Service
	{
		public override string StorageVersion => "v2/storage";

		private readonly string clientId;

		protected SasProviderService(string uri, int timeout) : base(uri, timeout)
		{
			// One GUID is made per instance, so every request from the same provider object
			// reports the same client id.
			clientId = Guid.NewGuid().ToString();
		}

		protected override IEnumerable<KeyValuePair<string, string>> GetHeaders()
		{
			yield return new KeyValuePair<string, string>("X-ClientId", clientId);
		}

		public UniTask<SasResult> RequestReadAccess(string resourcePath, IProgress<float> progress = null, CancellationToken cancellationToken = default(CancellationToken))
		{
			return BuildAccessRequest(UnityWebRequest.kHttpVerbGET, resourcePath, progress, cancellationToken);
		}

		public UniTask<SasResult> RequestCreateAccess(string resourcePath, IProgress<float> progress = null, CancellationToken cancellationToken = default(CancellationToken))
		{
			return BuildAccessRequest(UnityWebRequest.kHttpVerbPOST, resourcePath, progress, cancellationToken);
		}

		public UniTask<SasResult> RequestWriteAccess(string resourcePath, IProgress<float> progress = null, CancellationToken cancellationToken = default(CancellationToken))
		{
			return BuildAccessRequest(UnityWebRequest.kHttpVerbPUT, resourcePath, progress, cancellationToken);
		}

		public UniTask<SasResult> RequestDeleteAccess(string resourcePath, IProgress<float> progress = null, CancellationToken cancellationToken = default(CancellationToken))
		{
			return BuildAccessRequest(UnityWebRequest.kHttpVerbDELETE, resourcePath, progress, cancellationToken);
		}

		public async UniTask<MetadataListResult> ListAll(IProgress<float> progress = null, CancellationToken cancellationToken = default(CancellationToken))
		{
			// The listing uses an empty resource path, unlike the access requests, which pass the
			// resource path.
			var request = BuildRequest(string.Empty, UnityWebRequest.kHttpVerbGET, Timeout);
			request.downloadHandler = new DownloadHandlerBuffer();

			await SendRequest(request, progress, cancellationToken);

			// ListResultConverter handles mapping the listing JSON into the Inventory dictionary.
			return JsonConvert.DeserializeObject<MetadataListResult>(request.downloadHandler.text,
				new ListResultConverter());
		}

		private async UniTask<SasResult> BuildAccessRequest(string method, string resourcePath, IProgress<float> progress = null, CancellationToken cancellationToken = default(CancellationToken))
		{
			var request = BuildRequest(resourcePath, method, Timeout);
			request.downloadHandler = new DownloadHandlerBuffer();

			await SendRequest(request, progress, cancellationToken);

			// Newtonsoft matches property names without regard to case by default, so a "token" or
			// "Token" field fills SasResult.Token.
			return JsonConvert.DeserializeObject<SasResult>(request.downloadHandler.text);
		}
	}
}
