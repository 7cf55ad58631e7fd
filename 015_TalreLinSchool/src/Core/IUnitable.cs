/*
 * Returns a unit string for the implementing value.
 */
namespace TalreLin.School.Core
{
    public interface IUnitable
    {
        string GetUnit();
    }
}
