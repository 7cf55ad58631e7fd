/*
 * Computes an MD5 digest in two encodings: 32 lowercase hex chars, or the 24-char base64 form that
 * the stub uses as a resource identifier.
 */
using System;
using System.Security.Cryptography;

namespace Ralvania.CloudStorage.Utilities
{
    public static class MD5Utility
    {
        public static string CalculateHexEncodedMD5Hash(byte[] input)
        {
            using MD5 md5 = MD5.Create();
            byte[] hash = md5.ComputeHash(input);

            return BitConverter.ToString(hash).Replace("-", "").ToLower();
        }

        public static string CalculateBase64EncodedMD5(byte[] input)
        {
            using var md5 = MD5.Create();
            // Hashing the whole input in one block and then finishing with an empty final block
            // gives the same digest as ComputeHash.
            md5.TransformBlock(input, 0, input.Length, null, 0);
            md5.TransformFinalBlock(Array.Empty<byte>(), 0, 0);
            return Convert.ToBase64String(md5.Hash);
        }
    }
}
