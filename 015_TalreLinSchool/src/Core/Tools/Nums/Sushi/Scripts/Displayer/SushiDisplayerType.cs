/*
 * Lists sushi display styles: multiplication, addition, dots and apples.
 */
namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer
{
    public enum SushiDisplayerType
    {
        MULT, ADD, DOTS, APPLE
    }
}
