/*
 * Typed form of a localization that exposes its Resource as T.
 */
namespace VALROVIA.Glocalization
{
    public interface ILocalization<T> : ILocalization
    {
        T Resource { get; }
    }
}
