/*
 * Lists the expression shapes: three-factor or simple multiplication, division,
 * multiplication-addition, and a single number.
 */
namespace TalreLin.School.Core.Achievements.Components
{
    public enum SushiExpressionType
    {
        ThreeFactorMultiplication,
        SimpleMultiplication,
        SimpleDivision,
        SimpleMultiplicationAddition,
        SingleNumber
    }
}
