/*
 * Generic clone contract whose Clone returns T directly, so callers need no cast.
 */
namespace TALRETRA.Utils
{
    public interface ICloneable<T>
    {
        T Clone();
    }
}
