/*
 * Holds one version of the synchronized data: an optional byte payload plus a string metadata
 * dictionary. Ordering comes from the last-modified time in the metadata. Equality compares the
 * payload bytes and the metadata keys and values in enumeration order.
 */
using System.Collections.Generic;
using System.Linq;
using Ralvania.CloudStorage;
using UnityEngine;

namespace Ralvania.Synchronization
{
	public class Commit : ICommit
	{
		public byte[] Data { get; }
		public IDictionary<string, string> Metadata { get; }

		/// <summary>
		/// Metadata-only commit, used for the remote side during comparison; Data stays null.
		/// </summary>
		public Commit(IDictionary<string,string> metadata)
		{
			Metadata = new Dictionary<string, string>(metadata);
		}

		public Commit(IEnumerable<byte> data, IDictionary<string,string> metadata)
		{
			// Both constructors copy their inputs, so later changes to the caller's collections do
			// not affect the commit.
			Data = data.ToArray();
			Metadata = new Dictionary<string, string>(metadata);
		}

		/// <summary>
		/// Inverted relative to the usual convention: -1 when this commit is newer, 1 when the
		/// other is newer. ResolveState calls it on the local commit, so -1 means push and 1 means
		/// pull.
		/// </summary>
		public int CompareTo(ICommit other)
		{
			var thisLastModified = GetLastModifiedDateTime();
			var otherLastModified = other.GetLastModifiedDateTime();
			Debug.Log($"Comparing remote {otherLastModified} and local {thisLastModified}");
			if (thisLastModified > other.GetLastModifiedDateTime())
				return -1;
			if (otherLastModified > thisLastModified)
				return 1;
			return 0;
		}
		
		public bool Equals(ICommit other)
		{
			if (other == null)
				return false;
			if (ReferenceEquals(this, other))
				return true;

			// Two null payloads count as equal. Metadata must list the same keys and values in the
			// same order.
			return (Data == null ? other.Data == null : other.Data != null && Data.SequenceEqual(other.Data))
			       && Metadata.Keys.SequenceEqual(other.Metadata.Keys)
			       && Metadata.Values.SequenceEqual(other.Metadata.Values);
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;
			if (ReferenceEquals(this, obj))
				return true;
			// Objects of a different runtime type are never equal, even if they hold the same
			// content.
			if (obj.GetType() != GetType())
				return false;
			return Equals((Commit) obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				return ((Data != null ? Data.GetHashCode() : 0) * 397) ^ (Metadata != null ? Metadata.GetHashCode() : 0);
			}
		}

		private System.DateTime GetLastModifiedDateTime() => MetadataHolderExtensions.GetLastModifiedDateTime(this);
	}
}
