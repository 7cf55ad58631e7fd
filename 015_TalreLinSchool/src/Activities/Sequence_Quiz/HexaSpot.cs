/*
 * Spot that copies the integer value of any valuable placed on it into m_Hexa before the base spot
 * handles it.
 */
using TalreLin.School.Core.Valuables.Scripts;

namespace TalreLin.School.Activities.Sequence_Quiz
{
    public class HexaSpot : ValuableSpot
    {
        public Hexa m_Hexa;

        public override void SetVlb(ValuableBase _vlb)
        {
            m_Hexa.SetValue(_vlb.IntValue);
            base.SetVlb(_vlb);
        }
    }
}
