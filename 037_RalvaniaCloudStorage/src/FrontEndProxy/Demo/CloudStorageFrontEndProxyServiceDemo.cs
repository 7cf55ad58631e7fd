/*
 * Lets a Unity scene exercise the token-authenticated proxy service through the public Upload,
 * Download, Delete, Peek and List methods, each of which logs its outcome. Start builds the
 * service from the inspector token and the URI of the chosen staging phase, so no operation works
 * before Start has run. Every operation addresses "profile1/<escaped texture name>" and uses the
 * texture's raw bytes with a hex MD5 identifier. The component is also the progress sink and logs
 * each reported value as a percentage.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Cysharp.Threading.Tasks;
using Ralvania.CloudStorage.Config;
using Ralvania.CloudStorage.FrontEndProxy;
using Ralvania.CloudStorage.Models;
using Ralvania.CloudStorage.Utilities;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Serialization;

namespace Ralvania.CloudStorage.FrontEndProxy.Demo
{
	public class CloudStorageFrontEndProxyServiceDemo : MonoBehaviour, IProgress<float>
	{
		[SerializeField] private string token;
		[SerializeField] private Texture2D imageToUpload;
		/// <summary>
		/// Keeps values that were serialized under the field's old name "config".
		/// </summary>
		[SerializeField] [FormerlySerializedAs("config")] private CloudStorageScriptableConfig scriptableConfig;
		[SerializeField] private CloudStorageConfig.StagingPhase stagingPhase;
		private ICloudStorageService cloudStorage;

		private void Start()
		{
			cloudStorage = new CloudStorageFrontEndProxyWithAuthTokenService(token, scriptableConfig.GetUri(stagingPhase));
		}

		private string GetPathToResource()
		{
			// The texture name is URL-escaped, so "my image" becomes "my+image".
			var pathToResource = Path.Combine("profile1", WWW.EscapeURL(imageToUpload.name));
			return pathToResource;
		}

		/// <summary>
		/// async void gives no caller a task to await, so every failure is caught and logged here.
		/// </summary>
		public async void Upload()
		{
			var file = imageToUpload.GetRawTextureData();
			var updateRequest = new UpdateRequest()
			{
				File = file,
				Metadata = new Dictionary<string, string>()
				{
					{ "additionalprop1", "string" },
					{ "additionalprop2", "string" },
					{ "additionalprop3", "string" },
				},
				Identifier = MD5Utility.CalculateHexEncodedMD5Hash(file)
			};
			var uploadPath = GetPathToResource();

			Debug.Log("Uploading to: " + uploadPath);
			try
			{
				// Calls Update directly with a hex MD5 identifier, rather than Create, which would
				// compute a Base64 one.
				var result = await cloudStorage.Update(updateRequest, uploadPath, this);
				Debug.Log("File successfully uploaded to: " + result.PathToResource);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		public async void Download()
		{
			var pathToFile = GetPathToResource();
			Debug.Log("Downloading file from " + pathToFile);
			try
			{
				var readResult = await cloudStorage.Read(pathToFile,  this);
				Debug.Log($"File: {readResult.File}");
				foreach (var pair in readResult.Metadata)
					Debug.Log(pair.Key + " : " + pair.Value);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		public async void Delete()
		{
			var pathToFile = GetPathToResource();
			Debug.Log("Deleting file at " + pathToFile);
			try
			{
				// Rehashes the current texture bytes. This matches the uploaded file only if the
				// texture has not changed since Upload.
				var identifier = MD5Utility.CalculateHexEncodedMD5Hash(imageToUpload.GetRawTextureData());
				await cloudStorage.Delete(pathToFile, identifier);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		public async void Peek()
		{
			var pathToFile = GetPathToResource();
			Debug.Log("Peek at: " + pathToFile);
			try
			{
				var metadata = await cloudStorage.GetMetadata(pathToFile);
				Debug.Log(JsonConvert.SerializeObject(metadata.Metadata));
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		public async void List()
		{
			Debug.Log("Listing files in cloud storage");
			try
			{
				var result = await cloudStorage.GetMetadataList();
				Debug.Log(JsonConvert.SerializeObject(result.Inventory));
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		public void Report(float value)
		{
			// "P" multiplies by 100, so 0.5 is logged as "50.00 %" under the invariant culture.
			Debug.Log("Progress: " + value.ToString("P", CultureInfo.InvariantCulture));
		}
	}
}
