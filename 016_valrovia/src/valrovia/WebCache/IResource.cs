/*
 * A loaded resource, exposed as its raw byte array.
 */
namespace VALROVIA.WebCache
{
    public interface IResource
    {
        byte[] Bytes { get; }
    }
}
