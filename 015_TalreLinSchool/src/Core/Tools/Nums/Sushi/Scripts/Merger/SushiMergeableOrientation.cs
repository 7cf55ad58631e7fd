/*
 * Lists the sushi merge directions: vertical, horizontal or none.
 */
namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Merger
{
    public enum SushiMergeableOrientation
    {
        VERTICAL, HORIZONTAL, NONE
    }
}
