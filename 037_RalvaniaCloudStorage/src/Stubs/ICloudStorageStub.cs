/*
 * Contract for an enumerable collection of resources, with add and remove and with lookups by path
 * that can also be filtered by auth token.
 */
using System.Collections.Generic;

namespace Ralvania.CloudStorage.Stubs
{
	public interface ICloudStorageStub : IEnumerable<CloudStorageStub.Resource>
	{
		void Add(CloudStorageStub.Resource resource);
		void Remove(CloudStorageStub.Resource resource);
		bool Contains(string path, string authToken);
		IEnumerable<CloudStorageStub.Resource> GetResources(string authToken);
		CloudStorageStub.Resource Get(string path);
		CloudStorageStub.Resource Get(string path, string authToken);
	}
}
