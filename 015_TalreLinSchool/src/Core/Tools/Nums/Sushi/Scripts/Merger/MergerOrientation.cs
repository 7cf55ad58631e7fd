/*
 * Lists the merger orientations: lateral or vertical.
 */
namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Merger
{
    public enum MergerOrientation
    {
        LATERAL, VERTICAL
    }
}
