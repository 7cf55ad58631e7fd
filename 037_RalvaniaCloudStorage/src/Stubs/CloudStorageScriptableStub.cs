/*
 * Exposes a serialized CloudStorageStub as a Unity asset, created from the Create menu, and
 * forwards every storage-stub call and enumeration to it, so stored test resources can be edited
 * in the inspector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Ralvania.CloudStorage.Stubs
{
    [CreateAssetMenu(fileName = "CloudStorageStub", menuName = "Ralvania/CloudStorageStub", order = 0)]
    public class CloudStorageScriptableStub : ScriptableObject, ICloudStorageStub, IEnumerable<CloudStorageStub.Resource>
    {
        [SerializeField] private CloudStorageStub stub; 
        
        public IEnumerator<CloudStorageStub.Resource> GetEnumerator() => stub.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => ((System.Collections.IEnumerable)stub).GetEnumerator();

        public void Add(CloudStorageStub.Resource resource) => stub.Add(resource);

        public void Remove(CloudStorageStub.Resource resource) => stub.Remove(resource);

        public bool Contains(string path, string authToken) => stub.Contains(path, authToken);

        public IEnumerable<CloudStorageStub.Resource> GetResources(string authToken) => stub.GetResources(authToken);

        public CloudStorageStub.Resource Get(string path) => stub.Get(path);

        /// <summary>
        /// The token overload matches only resources of that token. The service stub's Delete falls
        /// back to the tokenless overload to tell another user's resource apart from a missing one.
        /// </summary>
        public CloudStorageStub.Resource Get(string path, string authToken) => stub.Get(path, authToken);
    }
}
