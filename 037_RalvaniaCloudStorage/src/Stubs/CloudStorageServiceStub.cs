/*
 * Implements ICloudStorageService in memory for tests, keeping resources in an ICloudStorageStub
 * and faking failures and latency through an INetworkStub. Each operation runs EmulateNetwork
 * first, which may throw a simulated error before waiting the configured delay. It then looks the
 * resource up by path and AuthToken and throws the status codes a backend would. A resource's
 * identifier is the base64 MD5 of its content; Update and Delete must present the current one.
 * Writes rebuild the server-managed metadata, and timestamps come from the local clock shifted by
 * NowDateTimeOffset.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.Net.Http;
using Ralvania.CloudStorage.Models;
using Ralvania.CloudStorage.Utilities;
using UnityEngine;

namespace Ralvania.CloudStorage.Stubs
{
    public class CloudStorageServiceStub : ICloudStorageService
    {
        private readonly ICloudStorageStub storageStub;

        public INetworkStub NetworkStub { get; }
        public string AuthToken { get; set; }
        /// <summary>
        /// Added to DateTime.Now for every timestamp, so tests can move the clock. An offset of one
        /// day makes createdon a day ahead.
        /// </summary>
        public TimeSpan NowDateTimeOffset { get; set; }

        public CloudStorageServiceStub(string authToken, INetworkStub networkStub, ICloudStorageStub storageStub)
        {
            AuthToken = authToken;
            NetworkStub = networkStub;
            this.storageStub = storageStub;
        }

        private DateTime Now()
        {
            // Local time, not UTC.
            return DateTime.Now.Add(NowDateTimeOffset);
        }

        public async UniTask<ReadResult> Read(string resourcePath, IProgress<float> progress = null,
            CancellationToken cancellationToken = default)
        {
            // The path length is checked before network emulation, so a too-long path gives 414
            // even when a network error is configured.
            CloudStorageUtility.AssertUriLength(resourcePath);
            await EmulateNetwork(cancellationToken);

            // The token lookup returns null for other users' resources, so those read as 404 like
            // missing ones.
            var resource = storageStub.Get(resourcePath, AuthToken);

            if (resource == null)
                throw new CloudStorageBackendException(HttpStatusCode.NotFound, $"Resource {resourcePath} not found for user {AuthToken}");

            await EmulateProgress(progress, cancellationToken: cancellationToken);

            return new ReadResult()
            {
                File = resource.Data,
                Metadata = resource.Metadata,
            };
        }

        public async UniTask<UpdateResult> Create(CreateRequest create, string resourcePath,
            IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            CloudStorageUtility.AssertUriLength(resourcePath);
            CloudStorageUtility.AssertRequestBodySize(create.File);

            await EmulateNetwork(cancellationToken);

            var resource = storageStub.Get(resourcePath, AuthToken);

            // An existing resource yields 403 rather than being overwritten.
            if (resource != null)
                throw new CloudStorageBackendException(HttpStatusCode.Forbidden, $"Resource {resourcePath} of user {AuthToken} is already created");

            // The file is stored as its UTF-8 text, and the identifier is the MD5 of the request
            // bytes. Request metadata is copied, so the server fields added below don't touch the
            // caller's dictionary.
            resource = new CloudStorageStub.Resource
            {
                authToken = AuthToken,
                data = EncodingUtility.GetString(create.File),
                Metadata = create.Metadata != null ? new Dictionary<string, string>(create.Metadata) : new Dictionary<string, string>(),
                identifier = MD5Utility.CalculateBase64EncodedMD5(create.File),
                path = resourcePath,
            };

            // The resource is stored before progress and metadata are filled in, so a cancellation
            // during EmulateProgress leaves it stored with only the request's metadata.
            storageStub.Add(resource);

            await EmulateProgress(progress, cancellationToken: cancellationToken);

            var metadata = resource.Metadata;

            metadata["identifier"] = resource.identifier;
            metadata["md5hash"] = resource.identifier;
            metadata["etag"] = resource.identifier;
            // This hash is taken from resource.Data, the stored form, while the identifier was
            // taken from the request bytes.
            metadata["content-md5"] = MD5Utility.CalculateBase64EncodedMD5(resource.Data);
            // createdon and last-modified come from two Now() calls and can differ slightly. The
            // invariant format carries no offset and parses back through GetCreatedOnDateTime.
            metadata["createdon"] = Now().ToString(CultureInfo.InvariantCulture);
            metadata["last-modified"] = Now().ToString(CultureInfo.InvariantCulture);
            // Byte count of the stored data.
            metadata["content-length"] = resource.Data.Length.ToString();
            metadata["filename"] = Path.GetFileName(resource.path);
            metadata["content-type"] = "json";

            resource.Metadata = metadata;

            return new UpdateResult()
            {
                PathToResource = resourcePath,
                Metadata = resource.Metadata,
            };
        }

        public async UniTask<UpdateResult> Update(UpdateRequest update, string resourcePath,
            IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            CloudStorageUtility.AssertUriLength(resourcePath);
            CloudStorageUtility.AssertRequestBodySize(update.File);

            await EmulateNetwork(cancellationToken);

            var resource = storageStub.Get(resourcePath, AuthToken);

            if (resource == null)
                throw new CloudStorageBackendException(HttpStatusCode.NotFound, $"Resource {resourcePath} of user {AuthToken} not found");

            // This is an optimistic check: a client holding a stale or null identifier gets 412.
            // For example, after another write changes the content, the identifier changes and the
            // old one no longer matches.
            if (resource.identifier != update.Identifier)
                throw new CloudStorageBackendException(HttpStatusCode.PreconditionFailed, $"Resource {resourcePath} of user {AuthToken} cannot be replace: md5 do not match");

            resource.Data = update.File;
            // Metadata is replaced wholesale, and createdon is not set again below, so it survives
            // only if the caller sends it back in update.Metadata.
            resource.Metadata = update.Metadata != null ? new Dictionary<string, string>(update.Metadata) : new Dictionary<string, string>();
            resource.identifier = MD5Utility.CalculateBase64EncodedMD5(update.File);

            await EmulateProgress(progress, cancellationToken: cancellationToken);

            var metadata = resource.Metadata;

            metadata["identifier"] = resource.identifier;
            metadata["md5hash"] = resource.identifier;
            metadata["etag"] = resource.identifier;
            metadata["content-md5"] = MD5Utility.CalculateBase64EncodedMD5(resource.Data);
            metadata["last-modified"] = Now().ToString(CultureInfo.InvariantCulture);
            metadata["content-length"] = resource.Data.Length.ToString();
            metadata["filename"] = Path.GetFileName(resource.path);
            metadata["content-type"] = "json";

            resource.Metadata = metadata;

            return new UpdateResult()
            {
                PathToResource = resourcePath,
                Metadata = resource.Metadata,
            };
        }

        public async UniTask<MetadataResult> GetMetadata(string resourcePath, IProgress<float> progress = null,
            CancellationToken cancellationToken = default)
        {
            CloudStorageUtility.AssertUriLength(resourcePath);
            await EmulateNetwork(cancellationToken);

            var resource = storageStub.Get(resourcePath, AuthToken);

            if (resource == null)
                throw new CloudStorageBackendException(HttpStatusCode.NotFound, $"Resource {resourcePath} not found");

            // A metadata call emulates half the progress duration of a transfer.
            await EmulateProgress(progress, 0.5f, cancellationToken: cancellationToken);

            return new MetadataResult()
            {
                Metadata = resource.Metadata,
            };
        }

        public async UniTask Delete(string resourcePath, string identifier, IProgress<float> progress = null,
            CancellationToken cancellationToken = default)
        {
            CloudStorageUtility.AssertUriLength(resourcePath);
            await EmulateNetwork(cancellationToken);

            // The caller's own resource is looked up first; only without one does the lookup ignore
            // the token, so a missing resource (412, not 404) is told apart from another user's
            // resource (401).
            var resource = storageStub.Get(resourcePath, AuthToken) ?? storageStub.Get(resourcePath);
            if (resource == null)
                throw new CloudStorageBackendException(HttpStatusCode.PreconditionFailed, $"Resource {resourcePath} not found for token");
            if (resource.authToken != AuthToken)
                throw new CloudStorageBackendException(HttpStatusCode.Unauthorized, $"Unauthorized resource {resourcePath} for token");
            // A matching path and owner with a different identifier still fails, with 412.
            if (resource.identifier != identifier)
                throw new CloudStorageBackendException(HttpStatusCode.PreconditionFailed, $"Cannot delete because resource {resourcePath} md5 does not match");

            storageStub.Remove(resource);
        }

        public async UniTask<MetadataListResult> GetMetadataList(IProgress<float> progress = null, 
            CancellationToken cancellationToken = default)
        {
            await EmulateNetwork(cancellationToken);
            await EmulateProgress(progress, cancellationToken: cancellationToken);

            return new MetadataListResult()
            {
                Inventory = storageStub.GetResources(AuthToken).ToDictionary(r => r.path, r => new MetadataResult() { Metadata = r.Metadata }),
            };
        }

        /// <summary>
        /// A network error takes precedence over a configured status code. With SingleError set,
        /// the flag is reset so that only the next call fails. Delay is in seconds and the wait
        /// honours cancellation.
        /// </summary>
        private async UniTask EmulateNetwork(CancellationToken cancellationToken = default)
        {
            if (NetworkStub.NetworkError)
            {
                if (NetworkStub.SingleError)
                    NetworkStub.NetworkError = false;

                throw new CloudStorageNetworkException("Simulated network error");
            }

            var statusCode = NetworkStub.HttpStatusCode;
            if (!statusCode.IsSuccessStatusCode())
            {
                if (NetworkStub.SingleError)
                    NetworkStub.HttpStatusCode = HttpStatusCode.OK;

                // The simulated status is thrown with its enum name as the message.
                throw new CloudStorageBackendException(statusCode,
                    statusCode.ToString());
            }

            await UniTask.Delay(TimeSpan.FromSeconds(NetworkStub.Delay), cancellationToken: cancellationToken);
        }

        /// <summary>
        /// With the defaults of duration 1 and interval 0.05, about 20 reports rise in 0.05 steps.
        /// The clamps make the final report exactly 1 despite float drift. No progress object means
        /// no wait at all.
        /// </summary>
        private async UniTask EmulateProgress(IProgress<float> progress = null, float duration = 1.0f,
            float interval = 0.05f, CancellationToken cancellationToken = default)
        {
            if (progress == null) return;

            var elapsed = 0.0f;

            while (elapsed < duration)
            {
                await UniTask.Delay(TimeSpan.FromSeconds(interval), cancellationToken: cancellationToken);
                elapsed = Mathf.Clamp(elapsed + interval, 0.0f, duration);
                progress.Report(Mathf.Clamp01(elapsed / duration));
            }
        }
    }
}
