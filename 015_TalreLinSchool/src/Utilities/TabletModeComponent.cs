/*
 * A ModeComponent whose ShouldBeActive check always answers false.
 */
using TalreLin.AccountServices.ModeComponents;

namespace TalreLin.School.Utilities
{
    public class TabletModeComponent : ModeComponent
    {
        protected override bool ShouldBeActive()
        {
            return false;
        }
    }
}
