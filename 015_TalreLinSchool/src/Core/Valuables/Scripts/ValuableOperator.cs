/*
 * Operator component using ValuableOperatorBase's sign layout as is.
 */
namespace TalreLin.School.Core.Valuables.Scripts
{
    public class ValuableOperator : ValuableOperatorBase
    {
      
    }
}
