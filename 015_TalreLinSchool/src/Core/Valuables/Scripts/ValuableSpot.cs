/*
 * DrageableSpot closed over ValuableBase, with no added members.
 */
namespace TalreLin.School.Core.Valuables.Scripts
{
    public class ValuableSpot : DrageableSpot< ValuableBase > { }
}
