/*
 * Supplies the current time as whole seconds in a long.
 */
namespace VALROVIA.Util
{
    public interface ITimeService
    {
        long NowInSeconds();
    }
}
