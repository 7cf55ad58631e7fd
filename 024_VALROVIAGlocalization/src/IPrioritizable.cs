/*
 * Exposes an integer priority value for implementers.
 */
namespace VALROVIA.Glocalization
{
    public interface IPrioritizable
    {
        int Priority { get; }
    }
}
