using System;
using System.Collections.Generic;

namespace Ralvania.CloudStorage.Models
{
	public class CreateRequest
	{
		public byte[] File { get; set; }
		public string ContentType { get; set; } = "application/octet-stream";
		/// <summary>
		/// Keys must be lowercase; uppercase keys make the upload throw.
		/// </summary>
		public IDictionary<string, string> Metadata { get; set; } // Optional
	}

	public class DeleteRequest
	{
		/// <summary>
		/// Carries a hash, while the delete path shown uses an identifier for if-match instead.
		/// </summary>
		public string Md5HashOfFileToDelete { get; set; }
	}

	public class UpdateRequest
	{
		public byte[] File { get; set; }
		public string ContentType { get; set; } = "application/octet-stream";
		public IDictionary<string, string> Metadata { get; set; } // Optional
		/// <summary>
		/// Required; sent as if-match so the update only applies to the expected version.
		/// </summary>
		public string Identifier { get; set; }
	}

	public class MetadataListResult
	{
		/// <summary>
		/// Keyed per file; each value holds that file's metadata.
		/// </summary>
		public Dictionary<string, MetadataResult> Inventory { get; set; }
	}

	public class MetadataResult : IMetadataHolder
	{
		// We expect the Metadata to Include:
		// Filename, Identifier (etag), etag, createdon, last-modified, content-md5
		public IDictionary<string, string> Metadata { get; set; }
	}

	public class ReadResult : IMetadataHolder
	{
		public byte[] File { get; set; }
		// We expect the Metadata to Include:
		// Filename, Identifier (etag), etag, createdon, last-modified, content-md5
		public IDictionary<string, string> Metadata { get; set; }
	}

	public class SasResult
	{
		public Uri Token { get; set; }
	}

	public class UpdateResult : IMetadataHolder
	{
		public string PathToResource { get; set; }
		// We expect the Metadata to Include:
		// Filename, Identifier (etag), etag, createdon, last-modified, content-md5
		public IDictionary<string, string> Metadata { get; set; }
	}
}
