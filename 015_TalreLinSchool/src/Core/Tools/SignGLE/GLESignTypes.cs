/*
 * Maps the comparison signs to -1, 0 and 1, matching the sign of a comparison.
 */
namespace TalreLin.School.Core.Tools.SignGLE
{
    public enum GLESignTypes
    {
        Equals = 0,
        Less = -1,
        Greater = 1
    }
}
