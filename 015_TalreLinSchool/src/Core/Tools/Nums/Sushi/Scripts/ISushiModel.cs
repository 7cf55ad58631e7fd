/*
 * Returns an enumerable of the Sushi objects the model holds.
 */
using System.Collections.Generic;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts
{
    public interface ISushiModel
    {
        IEnumerable<Sushi> GetSushis();
    }
}
