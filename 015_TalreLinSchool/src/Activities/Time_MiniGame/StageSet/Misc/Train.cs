/*
 * Drives the train through a cycle that repeats every minute, based on the clock's seconds. From
 * second 8 to 18 it slides from XStart to XGare, then waits at XGare until second 24. It then
 * slides to XEnd until second 34 and is hidden for the rest of the minute.
 */
using UnityEngine;
using TalreLin.School.Activities.Time_MiniGame.DateTime;

namespace TalreLin.School.Activities.Time_MiniGame.StageSet.Misc
{
    // Animation du train

    public class Train : MonoBehaviour
    {

        [Header("Dependencies")]
        [SerializeField]
        private StageSetManager m_StageSetManager;

        [SerializeField]
        private DateTimeManager m_DateTimeManager;

        [SerializeField]
        private GameObject m_Train;

        [Header("Parameters")]
        [SerializeField]
        private float XStart = -28.0f, XGare = 3.34f, XEnd = 32.22f;


        void Start()
        {
            if (!m_DateTimeManager)
                m_DateTimeManager = DateTimeManager.GetInstance();

            if (!m_StageSetManager)
                m_StageSetManager = transform.parent.GetComponentInChildren<StageSetManager>();
        }

        private void InitTrain()
        {
            m_Train = m_StageSetManager.m_Train;
            m_Train.transform.SetLocalX(XStart);
        }

        private void Update()
        {
            // The train object is taken from StageSetManager on the first Update, unless one was
            // assigned in the inspector.
            if (m_Train == null)
                InitTrain();

            System.DateTime clock = m_DateTimeManager.GetDateTime();
            bool VMove = false;

            // The windows are half-open and do not overlap, so at most one call moves the train;
            // the OR only records whether any did.
            VMove |= MoveTrain(clock, XStart, XGare, 8, 18);
            VMove |= SetTrain(clock, XGare, 18, 24);
            VMove |= MoveTrain(clock, XGare, XEnd, 24, 34);

            m_Train.SetActive(VMove);
        }

        bool MoveTrain(System.DateTime DT, float X0, float X1, int SecStart, int SecEnd)
        {
            if (DT.Second >= SecStart && DT.Second < SecEnd)
            {
                // Milliseconds give smooth progress: at 13.500 s in the 8 to 18 window, Prog =
                // 5500 / 1000 / 10 = 0.55.
                float Prog = (float)((DT.Second - SecStart) * 1000 + DT.Millisecond) / 1000.0f / (SecEnd - SecStart);
                m_Train.transform.SetLocalX(X0 + Prog * (X1 - X0));

                return true;
            }

            return false;
        }

        bool SetTrain(System.DateTime DT, float X0, int SecStart, int SecEnd)
        {
            if (DT.Second >= SecStart && DT.Second < SecEnd)
            {
                m_Train.transform.SetLocalX(X0);

                return true;
            }

            return false;
        }
    }
}
