/*
 * Holds the backend's request limits, date helpers and exception mapping, shared by the real and
 * stub services. The Assert methods throw the same CloudStorageBackendException status codes a
 * server would send, so oversize input fails the same way in both.
 */
using System;
using System.Globalization;
using TalreLin.Net.Http;
using Ralvania.CloudStorage.Models;

namespace Ralvania.CloudStorage.Utilities
{
    public static class CloudStorageUtility
    {
        /// <summary>
        /// The maximum length of a resource path.
        /// </summary>
        public const int uriMaxLenght = 896;

        /// <summary>
        /// The request body can't be larger than 32 MB.
        /// </summary>
        public const int maxRequestBodySize = 32000000;

        public static string SerializeDateTime(DateTime dateTime)
        {
            // The round-trip "o" format keeps the full precision and the Kind/offset information.
            return dateTime.ToString("o");
        }

        public static DateTime DeserializeDateTime(string dateTime)
        {
            // AdjustToUniversal shifts a value that carries an offset to UTC, so a string from
            // SerializeDateTime with an offset comes back in UTC.
            return DateTime.Parse(dateTime, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
        }

        public static void AssertUriLength(string resourcePath)
        {
            // Counts UTF-16 chars: a path of 896 passes and one of 897 throws 414.
            if (resourcePath.Length > uriMaxLenght)
                throw new CloudStorageBackendException(HttpStatusCode.URITooLong, $"Resource path {resourcePath} is too long");
        }

        public static void AssertRequestBodySize(byte[] data)
        {
            // The limit is decimal, 32,000,000 bytes, which is below 32 MiB (33,554,432).
            if (data.Length > maxRequestBodySize)
                throw new CloudStorageBackendException(HttpStatusCode.RequestEntityTooLarge, "The request body is too large and exceeds the maximum permissible limit");
        }

        public static CloudStorageBackendException ParseBackendException(this global::Cysharp.Threading.Tasks.UnityWebRequestException webRequestException)
        {
            // The long response code is narrowed to int and then taken as an HttpStatusCode,
            // keeping the Unity exception as inner exception.
            return new CloudStorageBackendException((HttpStatusCode)(int)webRequestException.ResponseCode, webRequestException.Message, webRequestException);
        }
    }
}
