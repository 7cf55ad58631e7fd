/*
 * Shared string constants: one error message, lowercase HTTP header names and the metadata keys
 * used in result dictionaries.
 */
namespace Ralvania.CloudStorage.Utilities
{
	public static class Constants
	{
		public static class Error
		{
			public const string RequestTimeout = "Request timeout";
		}

		public static class Header
		{
			/// <summary>
			/// Prefix of Azure Blob custom metadata headers: the key app_version travels as the
			/// header x-ms-meta-app_version.
			/// </summary>
			public const string Metadata = "x-ms-meta-";
			public const string BlobType = "x-ms-blob-type";
			/// <summary>
			/// Header that makes a write conditional on the stored ETag matching.
			/// </summary>
			public const string IfMatch = "if-match";
			public const string ContentLength = "content-length";
			public const string LastModified = "last-modified";
			public const string ContentMD5 = "content-md5";
			public const string ETag = "etag";
			public const string CreatedOn = "createdon";
			public const string ContentType = "content-type";
		}

		public static class MetadataField
		{
			/// <summary>
			/// identifier and md5hash are the two keys that PatchMD5HashIdentifier writes and reads
			/// as literals.
			/// </summary>
			public const string Identifier = "identifier";
			public const string Md5Hash = "md5hash";
			public const string FileName = "filename";
			public const string AppVersion = "app_version";
			public const string DataFormatInt = "data_format_int";
			public const string DataGeneration = "data_generation";
			
			//Storage standard
			public const string ETag = "etag";
			/// <summary>
			/// Storage-standard field names that share their spelling with the matching Header
			/// constants.
			/// </summary>
			public const string CreatedOn = "createdon";
			public const string LastModified = "last-modified";
			public const string ContentLength = "content-length";

			public const string ContentMD5 = "content-md5";
			public const string ContentType = "content-type";
		}
	}
}
