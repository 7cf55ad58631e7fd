/*
 * Adds UTF-8 conversion extensions. Invalid byte sequences decode to replacement characters, so a
 * round trip can change bytes.
 */
using System.Text;

namespace Ralvania.CloudStorage.Utilities
{
    public static class EncodingUtility
    {
        public static byte[] GetBytes(this string data)
        {
            return Encoding.UTF8.GetBytes(data);
        }

        public static string GetString(this byte[] bytes)
        {
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
