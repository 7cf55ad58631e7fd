/*
 * Adapts a size to the integer X and Y dimensions it is given.
 */
namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer.ArrayValueHider
{
    public interface ISushiDimensionSizeAdapter
    {
        void AdaptSize(int dimensionX, int dimensionY);
    }
}
