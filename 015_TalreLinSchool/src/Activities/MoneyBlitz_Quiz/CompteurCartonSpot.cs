/*
 * Sets a digit counter from a valuable placed on this spot: the counter's current value is split
 * into units, tens and hundreds, some of those digits are replaced by the valuable's digits, and
 * the sum is written back.
 */
using TalreLin.School.Core.Valuables.Scripts;
using TalreLin.School.Activities.Square100Blitz_Quiz.Scripts;
using UnityEngine;

namespace TalreLin.School.Activities.MoneyBlitz_Quiz
{
    public class CompteurCartonSpot : ValuableSpot
    {
        [SerializeField]
        private CartonCompteur m_CtCpt;

        public override void SetVlb(ValuableBase _vlb)
        {
            base.SetVlb(_vlb);
            int dizaine = 0;
            int cent = 0;
            int unite = 0;

            // The "000" format pads the value, so 7 becomes "007" and all three digit checks pass;
            // a counter at 347 gives unite 7, dizaine 40 and cent 300.
            var flaps = m_CtCpt.CurrentValue.ToString("000");
            if(flaps.Length > 0)
            {
                unite = int.Parse(flaps[flaps.Length - 1].ToString());
            }
            if (flaps.Length > 1)
            {
                dizaine = int.Parse(flaps[flaps.Length - 2].ToString()) * 10;
            }
            if (flaps.Length > 2)
            {
                cent = int.Parse(flaps[flaps.Length - 3].ToString()) * 100;
            }
            var val = _vlb.IntValue + "";
            // A one-digit value replaces only the units, a two-digit value replaces the tens and
            // clears the hundreds, and a three-digit value replaces tens and hundreds, so the
            // counter keeps its own units in every case but the first. With the counter at 347,
            // value 5 gives 345, value 20 gives 27 and value 200 gives 207. Any other length
            // writes the counter's own value back unchanged.
            if (val.Length == 1)
            {
                unite = int.Parse(val[val.Length - 1].ToString());
            }
            else if (val.Length == 2)
            {
                dizaine = int.Parse(val[val.Length - 2].ToString()) * 10;
                cent = 0;
            }
            else if (val.Length == 3)
            {
                dizaine = int.Parse(val[val.Length - 2].ToString()) * 10;
                cent = int.Parse(val[val.Length - 3].ToString()) * 100;
            }
            m_CtCpt.SetValue(unite + dizaine + cent);
        }
    }
}
