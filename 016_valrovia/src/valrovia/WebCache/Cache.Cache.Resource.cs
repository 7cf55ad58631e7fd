/*
 * Holds a byte array as an IResource; the cache fills it from a cached file.
 */
namespace VALROVIA.WebCache
{
    public partial class Cache : ICachedResourceHandler
    {
        private class Resource : IResource
        {
            public Resource(byte[] _data)
            {
                Bytes = _data;
            }
            public byte[]	Bytes	{ get; private set; }
        }
    }
}
