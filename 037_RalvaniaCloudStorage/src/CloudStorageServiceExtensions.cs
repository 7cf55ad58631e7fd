/*
 * Wraps ICloudStorageService calls in a metadata probe, so callers need not know in advance
 * whether a resource exists. Each method first calls GetMetadata, and a NotFound backend exception
 * picks the branch. Otherwise the identifier read from the returned metadata is handed to Delete
 * or Update, which in the stub service must match the stored resource's identifier.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using Ralvania.CloudStorage.Models;
using TalreLin.Net.Http;

namespace Ralvania.CloudStorage
{
    public static class CloudStorageServiceExtensions
    {
        /// <summary>
        /// Safely deletes a resource. If the resource does not exist it does nothing.
        /// </summary>
        public static async UniTask SafeDelete(this ICloudStorageService self, string resourcePath,
            CancellationToken cancellationToken = default)
        {
            MetadataResult peek;
            try
            {
                peek = await self.GetMetadata(resourcePath, null, cancellationToken);
            }
            catch (CloudStorageBackendException e)
            {
                // Only a 404 means "nothing to delete"; any other status is rethrown with
                // `throw;`, which keeps the original stack.
                if (e.StatusCode == HttpStatusCode.NotFound)
                {
                    // The resource does not exist.
                    return;
                }

                throw;
            }

            // The identifier from the probe is sent as the expected current version, so Delete can
            // reject the call if the content changed in between.
            await self.Delete(resourcePath, peek?.GetIdentifier(), null, cancellationToken);
        }

        /// <summary>
        /// Low level convenient method to create or update a resource.
        /// </summary>
        public static async UniTask<UpdateResult> CreateOrUpdate(this ICloudStorageService self,
            CreateRequest request, string resourcePath, Dictionary<string, string> metadata = null,
            IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            MetadataResult peek;
            try
            {
                peek = await self.GetMetadata(resourcePath, null, cancellationToken);
            }
            catch (CloudStorageBackendException e) when (e.StatusCode == HttpStatusCode.NotFound)
            {
                // The exception filter leaves non-404 errors uncaught, so only a missing resource
                // turns into a Create.
                return await self.Create(request, resourcePath, progress, cancellationToken);
            }

            // The file and metadata come from the create request and the identifier from the
            // fetched metadata, so the update targets the version that was just read.
            return await self.Update(new UpdateRequest()
            {
                File = request.File,
                Identifier = peek?.GetIdentifier(),
                Metadata = request.Metadata
            }, resourcePath, progress, cancellationToken);
        }
    }
}
