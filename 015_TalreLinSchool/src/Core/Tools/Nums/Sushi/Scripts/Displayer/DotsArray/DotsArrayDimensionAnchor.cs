/*
 * Lists the four sides a dimension info can be anchored to.
 */
namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer.DotsArray
{
    public enum DotsArrayDimensionAnchor { Left, Right, Up, Down }
}
