/*
 * Provides typed accessors over an IMetadataHolder's string dictionary, plus two helpers that
 * separate server-managed keys from custom ones. Each getter indexes Metadata with a fixed
 * lowercase key, so a missing key fails the way the dictionary's indexer fails. The DateTime and
 * int helpers parse the strings those getters return. The managed-key list is shared by
 * CleanManagedMetadataFields, which removes the keys in place, and GetUnmanagedMetadata, which
 * leaves the holder untouched.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Ralvania.CloudStorage.Utilities;

namespace Ralvania.CloudStorage
{
    public static class MetadataHolderExtensions
    {
        /// <summary>
        /// Keys the service fills in by itself. Matching is by exact string, which fits the
        /// lowercase keys the result converters produce.
        /// </summary>
        private static readonly List<string> managedMetadataFields = new List<string>() {"createdon", "last-modified"};

        public static string GetIdentifier(this IMetadataHolder metadataHolder)
        {
            return metadataHolder.Metadata["identifier"];
        }

        public static string GetETag(this IMetadataHolder metadataHolder)
        {
            return metadataHolder.Metadata["etag"];
        }

        public static string GetMD5Hash(this IMetadataHolder metadataHolder)
        {
            return metadataHolder.Metadata["md5hash"];
        }

        public static string GetContentLength(this IMetadataHolder metadataHolder)
        {
            return metadataHolder.Metadata["content-length"];
        }

        public static string GetContentType(this IMetadataHolder metadataHolder)
        {
            return metadataHolder.Metadata["content-type"];
        }

        public static string GetLastModified(this IMetadataHolder metadataHolder)
        {
            return metadataHolder.Metadata["last-modified"];
        }

        public static string GetCreatedOn(this IMetadataHolder metadataHolder)
        {
            return metadataHolder.Metadata["createdon"];
        }

        /// <summary>
        /// Returns the "CreatedOn" date parsed to a DateTime object, in UTC
        /// </summary>
        public static DateTime GetCreatedOnDateTime(this IMetadataHolder metadataHolder)
        {
            // Parsing uses the invariant culture, so a timestamp written with
            // `ToString(CultureInfo.InvariantCulture)` parses back the same way on any device. A
            // string that carries an offset is shifted to UTC.
            return DateTime.Parse(GetCreatedOn(metadataHolder), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
        }

        /// <summary>
        /// Returns the "Last-Modified" date parsed to a DateTime object, in UTC
        /// </summary>
        public static DateTime GetLastModifiedDateTime(this IMetadataHolder metadataHolder)
        {
            return DateTime.Parse(GetLastModified(metadataHolder), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
        }

        public static string GetFileName(this IMetadataHolder metadataHolder)
        {
            return metadataHolder.Metadata["filename"];
        }

        public static string GetContentMD5(this IMetadataHolder metadataHolder)
        {
            return metadataHolder.Metadata["content-md5"];
        }

        public static string GetAppVersion(this IMetadataHolder metadataHolder)
        {
            return metadataHolder.Metadata["app_version"];
        }

        public static int GetDataFormatInt(this IMetadataHolder metadataHolder)
        {
            // int.Parse uses the current culture and throws FormatException on non-numeric text.
            return int.Parse(metadataHolder.Metadata["data_format_int"]);
        }

        public static int DataGeneration(this IMetadataHolder metadataHolder)
        {
            return int.Parse(metadataHolder.Metadata["data_generation"]);
        }

        /// <summary>
        /// Removes managed metadata fields that should not be sent during PUT requests.
        /// This is useful when you want to update a resource and only provide unmanaged custom metadata.
        /// </summary>
        public static T CleanManagedMetadataFields<T>(this T metadataHolder) where T : IMetadataHolder
        {
            // Mutates the holder in place and returns the same instance for chaining. Removing a
            // key that isn't present does nothing.
            foreach (var field in managedMetadataFields)
            {
                metadataHolder.Metadata.Remove(field);
            }

            return metadataHolder;
        }

        /// <summary>
        /// Returns only the unmanaged (custom) metadata fields, excluding fields that are automatically filled
        /// and should not be used during PUT requests.
        /// </summary>
        public static IDictionary<string, string> GetUnmanagedMetadata(this IMetadataHolder metadataHolder)
        {
            // When no managed key is present, the holder's own dictionary is returned rather than
            // a copy, so writes to the result change the holder.
            var hasManagedFields = metadataHolder.Metadata.Any(pair => managedMetadataFields.Contains(pair.Key));
            if (!hasManagedFields)
                return metadataHolder.Metadata;

            // Otherwise the result is a new dictionary. For example, {identifier, createdon, foo}
            // becomes {identifier, foo}.
            var unmanagedMetadata = new Dictionary<string, string>();
            foreach (var pair in metadataHolder.Metadata)
            {
                if (!managedMetadataFields.Contains(pair.Key))
                {
                    unmanagedMetadata.Add(pair.Key, pair.Value);
                }
            }

            return unmanagedMetadata;
        }
    }
}
