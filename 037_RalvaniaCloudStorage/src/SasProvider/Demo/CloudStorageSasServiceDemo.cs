/*
 * On Start, runs one fixed sequence against storage reached through SAS access: initialise,
 * create, update, read, get metadata, list, then delete. CloudStorageSasService combines a
 * token-authenticated SAS provider, which points at cloudStorageUri, with a blob storage service.
 * ETagCache carries the version value from Create through Update to Delete, so the steps depend on
 * their order. Every step addresses "<lowercased app identifier>/profile1/<escaped texture name>".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cysharp.Threading.Tasks;
using System;
using UnityEngine.Networking;
using Ralvania.CloudStorage.Models;
using Ralvania.CloudStorage.Utilities;
using Ralvania.CloudStorage.Stubs;
using System.Linq;
using Newtonsoft.Json;
using System.Net.Http;
using System.Security.Cryptography;
using Ralvania.CloudStorage.SasProvider;

namespace Ralvania.CloudStorage.SasProvider.Demo
{
    public class CloudStorageSasServiceDemo : MonoBehaviour
    {
        [SerializeField] private string token = "";
        [SerializeField] private string cloudStorageUri = "https://cloudstorage-dev.example/v2/storage";
        [SerializeField] private Texture2D imageToUpload;
        private const string blobStorageUri = "https://cloudstoragedev.example";
        private const string container = "cloudstore";

        private CloudStorageSasService cloudStorageSasService;
        /// <summary>
        /// Starts empty. Create sets it from the result's ETag, Update replaces it with the
        /// result's identifier, and Delete sends it. If Create fails it stays empty, and Update
        /// then sends an empty identifier.
        /// </summary>
        private string ETagCache = string.Empty;

        /// <summary>
        /// Unity runs an IEnumerator Start as a coroutine, and each yield waits for the previous
        /// step's task, so the steps never overlap.
        /// </summary>
        private IEnumerator Start()
        {
            // Must run first, because every step uses cloudStorageSasService.
            Initalise();
            yield return Create().ToCoroutine();
            yield return Upload().ToCoroutine();
            // Download, GetMetadata, List and Delete have no try/catch, so their exceptions leave
            // the step without being logged there.
            yield return Download().ToCoroutine();
            yield return GetMetadata().ToCoroutine();
            yield return List().ToCoroutine();
            yield return Delete().ToCoroutine();
        }

        private void Initalise()
        {
            var sasProviderService = new SasProviderWithAuthTokenService(token, cloudStorageUri);
            var blobStorageService = new BlobStorageService();
            cloudStorageSasService = new CloudStorageSasService(sasProviderService, blobStorageService);
        }

        private async UniTask Create()
        {
            Debug.Log("Try Create");
            var uploadRequest = new Ralvania.CloudStorage.Models.CreateRequest()
            {
                File = imageToUpload.GetRawTextureData(),
                Metadata = new Dictionary<string, string>()
                {
                    { "additionalprop1", "string1" },
                    { "additionalprop2", "string2" },
                    { "additionalprop3", "string3" },
                }
            };
            var uploadPath = GetPathToResource();

            Debug.Log("Uploading to: " + uploadPath);
            try
            {
                var result = await cloudStorageSasService.Create(uploadRequest, uploadPath);
                Debug.Log("File successfully created.");
                foreach (var pair in result.Metadata)
                    Debug.Log(pair.Key + " : " + pair.Value);
                // The ETag returned by Create becomes the identifier that the following Update
                // sends.
                ETagCache = result.GetETag();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private async UniTask Upload()
        {
            Debug.Log("Try Upload");
            var updateRequest = new Ralvania.CloudStorage.Models.UpdateRequest()
            {
                File = imageToUpload.GetRawTextureData(),
                Metadata = new Dictionary<string, string>()
                {
                    { "additionalprop4", "string4" },
                    { "additionalprop5", "string5" },
                    { "additionalprop6", "string6" },
                },
                Identifier = ETagCache
            };
            var uploadPath = GetPathToResource();

            Debug.Log("Uploading to: " + uploadPath);
            try
            {
                var result = await cloudStorageSasService.Update(updateRequest, uploadPath);
                Debug.Log("File successfully uploaded.");
                foreach (var pair in result.Metadata)
                    Debug.Log(pair.Key + " : " + pair.Value);
                // Keeps the value from the update result, so Delete targets the latest version.
                ETagCache = result.GetIdentifier();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private async UniTask GetMetadata()
        {
            Debug.Log("Try Get Metadata");

            var path = GetPathToResource();
            var metadata = await cloudStorageSasService.GetMetadata(path);
            foreach (var pair in metadata.Metadata)
                Debug.Log(pair.Key + " : " + pair.Value);
        }

        private async UniTask Download()
        {
            Debug.Log("Try Download");

            var path = GetPathToResource();
            var content = await cloudStorageSasService.Read(path);
            Debug.Log("File: " + content.File);
            foreach (var pair in content.Metadata)
                Debug.Log(pair.Key + " : " + pair.Value);

        }

        private async UniTask Delete()
        {
            Debug.Log("Try Delete");
            var path = GetPathToResource();
            await cloudStorageSasService.Delete(path, ETagCache);
        }

        private async UniTask List()
        {
            Debug.Log("Try List");
            var list = await cloudStorageSasService.GetMetadataList();
            Debug.Log(JsonConvert.SerializeObject(list.Inventory));
        }

        private string GetPathToResource()
        {
            // With an application identifier of "com.Studio.Game", the path becomes
            // "com.studio.game/profile1/<escaped name>", always joined with "/".
            var paths = new[]
            {
                Application.identifier.ToLower(),
                WWW.EscapeURL("profile1"),
                WWW.EscapeURL(imageToUpload.name),
            };
            return string.Join("/", paths);
        }
    }
}
