/*
 * Touch target that, on release, passes its equation index 0, 1 or 2 to EventHideEquation, to hide
 * or reveal that answer.
 */
using TalreLin.School.Activities.NumberBond_Sandbox.Scripts;

namespace TalreLin.School.Activities.NumberBond2_Quiz {
    public class NbrBondQuiz2_HideEqt : Touchable {
        [UnityEngine.SerializeField] private NbrBondQuiz2 m_NbrBondQuiz2;
        public int m_WhichEqt = 0;

        public override void OnTouchUp() {
            m_NbrBondQuiz2.EventHideEquation(m_WhichEqt);
        }
    }
}
