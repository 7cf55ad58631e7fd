/*
 * Checks a three-number bond: the operand after '_' holds two addends separated by 'a', and the
 * scene's NbrBondsSbx3 must be complete and contain both addends and their sum.
 */
using TalreLin.School.Activities.NumberBond3_Sandbox;

namespace TalreLin.School.Core.Achievements.Components
{
    public class AchievementTextNbrBond3 : AchievementTextBase
    {
        public override bool Evaluate()
        {
            // A second part of "3a4" gives a=3, b=4 and c=7.
            string[] addends = m_Formula.Split(new char[] { '_' }, System.StringSplitOptions.RemoveEmptyEntries)[1].Split(new char[] { 'a' }, System.StringSplitOptions.RemoveEmptyEntries);
            var a = int.Parse(addends[0]);
            var b = int.Parse(addends[1]);
            var c = a + b;

            var comp = FindObjectOfType<NbrBondsSbx3>();

            // An incomplete set of equations fails before any value is checked.
            if (!comp.AllEquationsAreComplete())
            {
                return false;
            }

            var tab = comp.GetLValue();

            if (!tab.Contains(c))
                return false;
            if (!tab.Contains(b))
                return false;
            if (!tab.Contains(a))
                return false;

            return true;
        }
    }
}
