/*
 * Selects whether a stream decompresses (0) or compresses (1) the data passing through it.
 */
namespace Unity.IO.Compression
{
    public enum CompressionMode
    {
        Decompress = 0,
        Compress = 1
    }
}
