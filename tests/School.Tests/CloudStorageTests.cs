/*
 * Cloud storage clients are run against a local server and against in-memory stubs. Two real
 * clients, the front-end proxy with an auth token and the SAS client built on a SAS provider and a
 * blob storage service, both go through the same create, read, update, list and delete sequence in
 * CreateReadUpdateListDelete. Their config is built from JSON so that its local URI names the
 * server started for that test. SyncFrames.Run drives each returned operation to its result before
 * the next step starts. Other tests check how the converters treat missing fields and how stub
 * users share one storage.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ralvania.CloudStorage;
using Ralvania.CloudStorage.Config;
using Ralvania.CloudStorage.FrontEndProxy;
using Ralvania.CloudStorage.Models;
using Ralvania.CloudStorage.SasProvider;
using Ralvania.CloudStorage.Stubs;
using Ralvania.CloudStorage.Utilities;
using TalreLin.Net.Http;
using UnityEngine;
using Newtonsoft.Json;
using Xunit;

namespace School.Tests
{
    public class CloudStorageTests : EngineTest
    {
        const string path = "saves/slot.json";
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test starts its own server;
        /// Dispose stops it before the base cleanup runs.
        /// </summary>
        readonly LocalServer.Server server = LocalServer.Server.Start();

        public override void Dispose() { server.Dispose(); base.Dispose(); }

        /// <summary>The config's Local URI points at the replacement server.</summary>
        CloudStorageConfig Config() =>
            JsonUtility.FromJson<CloudStorageConfig>($"{{\"authToken\":\"token\",\"localUri\":\"{server.BaseUri}\"}}");

        static byte[] Bytes(string text) => Encoding.UTF8.GetBytes(text);

        static Dictionary<string, string> Slot() => new Dictionary<string, string> { { "slot", "1" } };

        /// <summary>
        /// The steps depend on each other. Update takes the identifier from the first read, and
        /// delete takes a new identifier from a GetMetadata call made after the update.
        /// </summary>
        void CreateReadUpdateListDelete(ICloudStorageService cloud)
        {
            SyncFrames.Run(cloud.Create(new CreateRequest { File = Bytes("one"), Metadata = Slot() }, path));
            var read = SyncFrames.Run(cloud.Read(path));
            Assert.Equal("one", Encoding.UTF8.GetString(read.File));
            Assert.Equal("1", read.Metadata["slot"]);

            SyncFrames.Run(cloud.Update(new UpdateRequest { File = Bytes("two"), Metadata = Slot(), Identifier = read.GetIdentifier() }, path));
            Assert.Equal("two", Encoding.UTF8.GetString(SyncFrames.Run(cloud.Read(path)).File));
            // After create and update, the listing must hold exactly one key, the path, so the
            // update did not add a second entry.
            Assert.Equal(new[] { path }, SyncFrames.Run(cloud.GetMetadataList()).Inventory.Keys);

            SyncFrames.Run(cloud.Delete(path, SyncFrames.Run(cloud.GetMetadata(path)).GetIdentifier()));
            // Once the resource is deleted, asking for its metadata must fail with a backend
            // exception carrying NotFound, not return an empty result.
            var missing = Assert.Throws<CloudStorageBackendException>(() => SyncFrames.Run(cloud.GetMetadata(path)));
            Assert.Equal(HttpStatusCode.NotFound, missing.StatusCode);
        }

        [Fact]
        public void FrontEndProxyClientWorksAgainstTheServer()
        {
            var config = Config();
            CreateReadUpdateListDelete(new CloudStorageFrontEndProxyWithAuthTokenService(config.AuthToken, config.Uri));
        }

        [Fact]
        public void SasClientWorksThroughAccessLinks()
        {
            var config = Config();
            CreateReadUpdateListDelete(new CloudStorageSasService(new SasProviderWithAuthTokenService(config.AuthToken, config.Uri), new BlobStorageService()));
        }

        [Fact]
        public void ResponsesWithoutMetadataOrInventoryReadAsEmpty()
        {
            // Each JSON here leaves out the metadata or inventory field, and the result must give
            // an empty collection rather than null.
            Assert.Empty(JsonConvert.DeserializeObject<MetadataListResult>("{}", new ListResultConverter()).Inventory);
            Assert.Empty(JsonConvert.DeserializeObject<ReadResult>("{\"file\":\"b25l\"}", new ReadResultConverter()).Metadata);
            Assert.Empty(JsonConvert.DeserializeObject<UpdateResult>("{\"pathToResource\":\"a\"}", new UpdateResultConverter()).Metadata);
        }

        [Fact]
        public void AUserDeletesTheirOwnResourceAtAPathAnotherUserAlsoUses()
        {
            var storage = new CloudStorageStub();
            var ann = new CloudStorageServiceStub("ann", new NetworkStub(0), storage);
            var bob = new CloudStorageServiceStub("bob", new NetworkStub(0), storage);
            // Both users create at the same path in one shared CloudStorageStub, so the stub must
            // keep a resource per user.
            SyncFrames.Run(ann.Create(new CreateRequest { File = Bytes("ann") }, path));
            SyncFrames.Run(bob.Create(new CreateRequest { File = Bytes("bob") }, path));

            SyncFrames.Run(bob.Delete(path, SyncFrames.Run(bob.GetMetadata(path)).GetIdentifier()));
            Assert.Throws<CloudStorageBackendException>(() => SyncFrames.Run(bob.Read(path)));
            // Deleting bob's resource leaves ann's resource at that path readable, with her own
            // content.
            Assert.Equal("ann", Encoding.UTF8.GetString(SyncFrames.Run(ann.Read(path)).File));
        }
    }
}
