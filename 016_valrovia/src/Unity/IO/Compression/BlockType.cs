/*
 * Names the three deflate block kinds; the values 0, 1 and 2 match deflate's two-bit block type
 * codes.
 */
namespace Unity.IO.Compression
{
    internal enum BlockType
    {
        Uncompressed = 0,
        Static = 1,
        Dynamic = 2
    }
}
