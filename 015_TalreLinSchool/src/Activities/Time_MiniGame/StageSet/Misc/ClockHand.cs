using UnityEngine;
using TalreLin.School.Activities.Time_MiniGame.DateTime;

namespace TalreLin.School.Activities.Time_MiniGame.StageSet.Misc
{
    // Rotation des aiguilles de l'horloge

    public class ClockHand : MonoBehaviour
	{
        [SerializeField]
        private StageSetManager m_StageSetManager;

        [SerializeField]
        private DateTimeManager m_DateTimeManager;

        // Initialisation de l'horloge. Le GameObject est crée dynamiquement quand ceux-ci est disponible

        private void InitClock()
        {
            m_Clock = m_StageSetManager.m_BigBen;

            GameObject go;

            go = this.m_StageSetManager.m_BigBen.transform.Find("AiguilleSec").gameObject;
            m_HandS = go.transform;

            go = this.m_StageSetManager.m_BigBen.transform.Find("AiguilleMin").gameObject;
            m_HandM = go.transform;

            go = this.m_StageSetManager.m_BigBen.transform.Find("AiguilleHour").gameObject;
            m_HandH = go.transform;
        }

        private void Update()
        {
            // Hand transforms are resolved on the first Update; the clock's children must be named
            // AiguilleSec, AiguilleMin and AiguilleHour.
            if (m_Clock == null)
                this.InitClock();

            System.DateTime clock = this.m_DateTimeManager.GetDateTime();

            {    // On affiche les aiguillles de secondes de l'horloge
                float Angle = clock.GetSecondAngle();
                // A positive z turns counterclockwise in Unity, so the clockwise angle is negated;
                // past 180 the same orientation is written as 360 - Angle. Example: 90 gives -90,
                // 270 gives 90.
                m_HandS.transform.eulerAngles = new Vector3(0.0f, 0.0f, Angle < 180.0f ? -Angle : 360.0f - Angle);
            }

            {    // On affiche les aiguillles de minutes de l'horloge
                float Angle = clock.GetMinuteAngle(true);
                m_HandM.transform.eulerAngles = new Vector3(0.0f, 0.0f, Angle < 180.0f ? -Angle : 360.0f - Angle);
            }

            {    // On affiche les aiguillles des heures de l'horloge
                float Angle = clock.GetHourAngle(true);
                m_HandH.transform.eulerAngles = new Vector3(0.0f, 0.0f, Angle < 180.0f ? -Angle : 360.0f - Angle);
            }
        }

		private GameObject m_Clock;

		private Transform m_HandH;
		private Transform m_HandM;
		private Transform m_HandS;
	}
}
