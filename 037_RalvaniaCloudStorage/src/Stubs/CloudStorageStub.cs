/*
 * Holds an in-memory, Unity-serializable list of fake storage resources, each tagged with an auth
 * token and a path. Lookups scan the list linearly and return the first match or null. Resource
 * mirrors its metadata pairs into parallel key and value lists around Unity serialization. It
 * stores its data as a string, which EncodingUtility converts to and from bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using TalreLin.Net.Http;
using Ralvania.CloudStorage.Utilities;
using Ralvania.CloudStorage.Models;
using UnityEngine;

namespace Ralvania.CloudStorage.Stubs
{
	[Serializable]
	public class CloudStorageStub : ICloudStorageStub, IEnumerable<CloudStorageStub.Resource>
	{
		[Serializable]
		public class Resource : IMetadataHolder, ISerializationCallbackReceiver
		{
			public string authToken;
			public string path;
			public string data;
			public string identifier;
			/// <summary>
			/// Stored as a list of pairs, mirrored into key and value lists so Unity can serialize it;
			/// duplicate keys are allowed here and make the Metadata getter throw.
			/// </summary>
			[NonSerialized]
			public List<KeyValuePair<string, string>> metadata = new();

			[SerializeField]
			private List<string> metadataKeys = new();
			[SerializeField]
			private List<string> metadataValues = new();

			public void OnBeforeSerialize()
			{
				metadataKeys = metadata?.Select(p => p.Key).ToList() ?? new List<string>();
				metadataValues = metadata?.Select(p => p.Value).ToList() ?? new List<string>();
			}

			public void OnAfterDeserialize()
			{
				metadata = new List<KeyValuePair<string, string>>();
				if (metadataKeys == null || metadataValues == null)
					return;
				// Lists of unequal length are cut to the shorter one, e.g. 3 keys and 2 values
				// restore 2 pairs.
				int count = Math.Min(metadataKeys.Count, metadataValues.Count);
				for (int i = 0; i < count; i++)
					metadata.Add(new KeyValuePair<string, string>(metadataKeys[i], metadataValues[i]));
			}

			public IDictionary<string, string> Metadata
			{
				get => metadata == null 
					? new Dictionary<string, string>() 
					: metadata.ToDictionary(pair => pair.Key, pair => pair.Value);
				// Assigning null keeps the current list instead of clearing it.
				set => metadata = value?.Select(p => p).ToList() ?? metadata;
			}

			public byte[] Data { get => EncodingUtility.GetBytes(data); set => data = EncodingUtility.GetString(value); }
		}

		public void Add(Resource resource) => resources.Add(resource);
		public void Remove(Resource resource) => resources.Remove(resource);

		public bool Contains(string path, string authToken) => Get(path, authToken) != null;

		public IEnumerable<Resource> GetResources(string authToken) => resources.Where(r => r.authToken == authToken);
		
		/// <summary>
		/// This overload ignores authToken, so a resource stored under any token matches.
		/// </summary>
		public Resource Get(string path) => resources.FirstOrDefault(r => r.path == path);

		/// <summary>
		/// Both path and token must match exactly, and the first such resource wins when there are
		/// duplicates.
		/// </summary>
		public Resource Get(string path, string authToken) => resources.FirstOrDefault(r => r.path == path && r.authToken == authToken);

		public IEnumerator<Resource> GetEnumerator() => resources.GetEnumerator();

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => resources.GetEnumerator();

		[SerializeField]
		private List<Resource> resources = new();
	}
}
