/*
 * Scrolls the main camera horizontally with inertia from drags on a touchable surface. Drag events
 * fill a six-slot history of target positions whose spread sets a per-frame speed, and Update
 * moves the camera by that speed while damping it and bouncing it off the x range -23 to 33.
 * Push/PopDisabling count nested requests; while any is open, new drags are ignored, though
 * leftover speed still plays out.
 */
using UnityEngine;
namespace TalreLin.School.Activities.Time_MiniGame.StageSet
{
 public class Scrolling: MonoBehaviour
    {
        private bool scrollEnabled = true;
        private int disablingStack = 0;
        public void PushDisabling()
        {
            disablingStack++;
            scrollEnabled = false;
        }
        public void PopDisabling()
        {
            disablingStack--;
            // Extra pops are clamped so the count never goes negative; scrolling returns only once
            // every push has been popped.
            disablingStack = disablingStack < 0 ? 0 : disablingStack;
            if (disablingStack == 0)
                scrollEnabled = true;
        }


        // Use this for initialization
        void Start()
        {
            m_Touch.m_DraggedStartTch += DragStart;
            m_Touch.m_DraggedTch += Drag;
        }

        // Update is called once per frame
        void Update()
        {
            // Speed is scaled by 1 - 5·deltaTime each frame, about 0.92 at 60 fps, and a frame
            // longer than 0.2 s stops it outright.
            if ((UnityEngine.Time.deltaTime * 5) > 1)
                m_SpeedX = 0;
            else
                m_SpeedX *= (1 - UnityEngine.Time.deltaTime * 5);
            if (UnityEngine.Mathf.Abs(m_SpeedX) > 0.01f)
            {
                UnityEngine.Vector3 vCamPos = UnityEngine.Camera.main.transform.localPosition;
                // Positive speed moves the camera left, so past the left edge the speed is
                // reversed and halved to bounce it back.
                if (vCamPos.x < -23 && m_SpeedX > 0)
                    m_SpeedX = -m_SpeedX * 0.5f;

                if (vCamPos.x > 33 && m_SpeedX < 0)
                    m_SpeedX = -m_SpeedX * 0.5f;

                vCamPos.x -= m_SpeedX;
                UnityEngine.Camera.main.transform.localPosition = vCamPos;
            }

        }


        void DragStart(Touchable _Orig)
        {
            if (!scrollEnabled)
                return;
            m_StartCameraX = _Orig.TouchMgr.MousePosition().x;
            m_PosMouseStart = UnityEngine.Input.mousePosition;
            m_TimeStart = UnityEngine.Time.time;
            m_SpeedX = 0;

            for (int i = 0; i < m_CameraX.Length; i++)
            {
                m_CameraX[i] = m_StartCameraX;
            } 
        }

        void Drag(Touchable _Orig)
        {
            if (!scrollEnabled)
                return;
            if (UnityEngine.Time.time > (m_TimeStart + m_StartDelay))
            {
                float fOffsetX = _Orig.TouchMgr.MousePosition().x - m_PosMouseStart.x;
                for (int i = m_CameraX.Length - 1; i > 0; i--)
                {
                    m_CameraX[i] = m_CameraX[i - 1];
                }
                m_CameraX[0] = m_StartCameraX - (fOffsetX * 10 * UnityEngine.Camera.main.aspect / UnityEngine.Screen.width);

                // Speed is the spread between the oldest and newest samples divided by six, e.g.
                // samples 1.2 apart give 0.2 per frame.
                float fDiffX = (m_CameraX[m_CameraX.Length - 1] - m_CameraX[0]);
                m_SpeedX = (fDiffX / m_CameraX.Length);
            }
        }

        [SerializeField]
        Touchable m_Touch; // Fond ciel touchable

        Vector3 m_PosMouseStart;
        float m_TimeStart;
        float m_SpeedX;
        readonly float m_StartDelay = 0.05f;
        float m_StartCameraX = -3;
        readonly float[] m_CameraX = new float[6];

    }
}
