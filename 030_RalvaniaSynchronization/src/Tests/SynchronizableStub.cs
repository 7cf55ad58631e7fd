/*
 * In-memory ISynchronizable for tests that holds a random payload and metadata with Progress,
 * ProgressVersion and Version entries. CommitStub wraps any commit and parses those entries, and
 * its CompareTo orders by them instead of by modification time. SetLocal stores the wrapped commit
 * and copies the parsed values into public fields for assertions.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using Ralvania.CloudStorage.Utilities;
using Ralvania.Synchronization.Triggers;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Ralvania.Synchronization.Tests
{
	public class SynchronizableStub : ISynchronizable
	{
		public class CommitStub : ICommit
		{
			private readonly ICommit commit;

			public readonly int progress;
			public readonly int progressVersion;
			public readonly Version version;

			public CommitStub(IEnumerable<byte> data, IDictionary<string, string> metadata) : this(new Commit(data, metadata))
			{
			}

			public CommitStub(ICommit commit)
			{
				this.commit = commit;
				// A missing key or a non-numeric value makes construction throw, so every commit
				// compared or stored here needs all three entries.
				progress = int.Parse(Metadata["Progress"], System.Globalization.CultureInfo.InvariantCulture);
				progressVersion = int.Parse(Metadata["ProgressVersion"], System.Globalization.CultureInfo.InvariantCulture);
				version = Version.Parse(Metadata["Version"]);
			}

			public IDictionary<string, string> Metadata => commit.Metadata;
			public byte[] Data => commit.Data;
			public bool Equals(ICommit other) => commit.Equals(other);

			/// <summary>
			/// A higher remote Version wins outright with int.MaxValue. Otherwise progressVersion
			/// decides, then progress. Example: local 1.0.0/2/10 against remote 1.0.0/2/15 returns
			/// 1, a pull. A lower remote Version gets no special case.
			/// </summary>
			public int CompareTo(ICommit o)
			{
				var commitStub = new CommitStub(o);
				if (commitStub.version > version)
					return int.MaxValue;

				if (commitStub.progressVersion != progressVersion)
					return commitStub.progressVersion > progressVersion ? 1 : -1;

				if (commitStub.progress == progress) return 0;
				return commitStub.progress > progress ? 1 : -1;
			}
		}

		public CommitStub Commit { get; set; }

		public string Id { get; set; }
		public string RemoteResourcePath { get; set; }
		/// <summary>
		/// Each read builds a new list with a new retry trigger.
		/// </summary>
		public IEnumerable<ISynchronizationTrigger> Triggers => new List<ISynchronizationTrigger>()
		{
			new SynchronizationRetryTrigger(CloudStorageSynchronizerUtility.RetryTriggerDelays, CloudStorageSynchronizerUtility.RetryFilter),
		};

		public string data;
		public int progress;
		public int progressVersion;
		public Version version;

		public SynchronizableStub()
		{
			Id = Guid.NewGuid().ToString();
			RemoteResourcePath = $"{Application.identifier}/{Id}.profile";
			// Runs before any field is set, so the metadata holds 0, 0 and "0.0.0". SetLocal has
			// no await, so it finishes before the constructor returns.
			SetLocal(new CommitStub(GenerateMockData(100000, 1000000), GenerateMockMetadata(progress, progressVersion, version)), CancellationToken.None);
		}
		public SynchronizableStub(string id, string path) : this(id, path, GenerateMockData(100000, 1000000))
		{
		}

		public SynchronizableStub(string id, string path, IEnumerable<byte> data, int progress = 0, int progressVersion = 0, Version version = null)
		{
			Id = id;
			RemoteResourcePath = $"{Application.identifier}/{path}";
			SetLocal(new CommitStub(data, GenerateMockMetadata(progress, progressVersion, version)), CancellationToken.None);

		}

		/// <summary>
		/// UnityEngine's Random picks the size (upper bound exclusive); System.Random fills the
		/// bytes.
		/// </summary>
		public static IEnumerable<byte> GenerateMockData(int minSize, int maxSize)
		{
			var random = new System.Random();
			var data = new byte[Random.Range(minSize, maxSize)];
			random.NextBytes(data);
			return data;
		}

		public static Dictionary<string, string> GenerateMockMetadata(int progress = 0, int progressVersion = 0, Version version = null)
		{
			return new Dictionary<string, string>()
			{
				{ "Progress", progress.ToString() },
				{ "ProgressVersion", progressVersion.ToString() },
				{ "Version", version != null ? version.ToString() : new Version(0, 0, 0).ToString() }
			};
		}

		public async UniTask SetLocal(ICommit commit, CancellationToken cancellationToken)
		{
			data = EncodingUtility.GetString(commit.Data);
			// Wraps even a CommitStub again, so the fields below always come from freshly parsed
			// metadata.
			Commit = new CommitStub(commit);
			progress = Commit.progress;
			progressVersion = Commit.progressVersion;
			version = Commit.version;
		}

		public ICommit GetLocal() => Commit;
		/// <summary>
		/// False only before the first SetLocal or after Commit is set to null.
		/// </summary>
		public bool LocalExists() => Commit != null;
	}
}
