/*
 * An action that flies an object into a NumBox over a given duration and then records the count
 * there. The constructor captures start and target positions into three eased interpolators.
 * StartAction stamps the start time. Each Update_LL step moves the object, voices the number 0.1 s
 * before arrival if asked, and at the end sets the box value, hides the object and returns false.
 * Targets stack upward by slot within groups of ten.
 */
using TalreLin.School.Core.Tools.NumBox;
using UnityEngine;

namespace TalreLin.School.Activities.CountingShape_Quiz
{
    public class CountingShapeGoToBoite : ActionBase
    {
        private float m_Duration = 0.7F;

        private ActionInterpolate Interpolx;
        private ActionInterpolate Interpoly;
        private ActionInterpolate Interpolz;

        private GameObject m_MovingObject;
        private GameObject m_Boite;
        int m_Number;
        float m_StartTime;

        bool m_MustSayNumber;
        bool m_HasSaidNumber;

        public CountingShapeGoToBoite(GameObject _MovingObject, GameObject _Boite, int Number, float Duration, bool _MustSayNumber)
        {
            m_MovingObject = _MovingObject;
            m_Boite = _Boite;
            m_Number = Number;
            m_Duration = Duration;
            m_MustSayNumber = _MustSayNumber;
            m_HasSaidNumber = false;

            float OffsetX = 0.5F;
            // Numbers 1 to 10 stack at 0.6, 1.6 up to 9.6 above the box, and 11 wraps back to 0.6.
            // Example: Number 13 gives 12 % 10 = 2, so 2.6.
            float OffsetY = ((Number - 1) % 10) * 1F + 0.6F;

            //Update the interpolation
            Interpolx = new ActionInterpolate(VALROVIA.Core.Math.Ease.CircIn, m_MovingObject.transform.position.x,
                m_Boite.transform.position.x + OffsetX, m_Duration);
            Interpoly = new ActionInterpolate(VALROVIA.Core.Math.Ease.CircOut, m_MovingObject.transform.position.y,
                m_Boite.transform.position.y + OffsetY, m_Duration);
            // The z target is 1 unit below the box's z.
            Interpolz = new ActionInterpolate(VALROVIA.Core.Math.Ease.CircIn, m_MovingObject.transform.position.z,
                m_Boite.transform.position.z - 1f, m_Duration);
        }

        public override void StartAction()
        {
            m_StartTime = Time.time;
            Interpolx.StartAction();
            Interpoly.StartAction();
            base.StartAction();
        }

        public override bool Update_LL()
        {
            Interpolx.Update();
            Interpoly.Update();
            Interpolz.Update();

            var newPos = m_MovingObject.transform.position;
            newPos.x = Interpolx.GetValue();
            newPos.y = Interpoly.GetValue();
            newPos.z = Interpolz.GetValue();
            m_MovingObject.transform.position = newPos;

            // Voiced once, in the last 0.1 s, and only when requested.
            if (m_MustSayNumber && !m_HasSaidNumber && Time.time >= m_StartTime + m_Duration - 0.1f)
            {
                NbrSoundMgr.PlayNumber(m_Number);
                m_HasSaidNumber = true;
            }

            if (Time.time >= m_StartTime + m_Duration)
            {
                // The box shows the slot within its group of ten. Example: 13 shows 3, and 10 and
                // 20 both show 10.
                m_Boite.GetComponent<NumBox>().SetValue((m_Number - 1) % 10 + 1);
                m_MovingObject.SetActive(false);
                // Returning false ends the action; true keeps it running for another step.
                return false;
            }
            return true;
        }
    }
}
