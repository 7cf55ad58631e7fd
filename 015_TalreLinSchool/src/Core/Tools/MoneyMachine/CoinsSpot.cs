using UnityEngine;
using TalreLin.School.Core.Valuables.Scripts;
namespace TalreLin.School.Core.Tools.MoneyMachine
{
    /// <summary>
    /// Spot that accepts only coin items.
    /// </summary>
    public class CoinsSpot : DrageableSpot<ValuableCoins>
    {
    }
}
