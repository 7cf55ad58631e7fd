/*
 * Shows a finger cursor for teacher mode. On every frame it copies the main camera's position and
 * orthographic size to its own camera and moves the finger sprite to the pointer, dimming it while
 * the touch manager reports a click. It then shows the finger only while teacher mode is active
 * and AllowSeeHandMenu is set, and pressing H in teacher mode toggles that flag. The code handles
 * a missing touch manager or teacher mode.
 */
using TalreLin.AccountServices.TeacherAccess;
using TalreLin.School.Core.Tools.Hand;
using UnityEngine;
using Zenject;

//---------------------------------------------------------------------------------------------------------
namespace TalreLin.School.Core.Tools.HandMaster {
//---------------------------------------------------------------------------------------------------------
    public class HandMasterMenu : MonoBehaviour {
	//*********************************************************************************************************
    [Inject] private MultiTouchMgr m_TchMgr = null;
    [Inject] private TeacherMode mTeacherMgr = null;
    [SerializeField] private Camera 	m_Cam			= null;
    //---------------------------------------------------------------------------------------------------------
    [SerializeField] private GameObject	m_RootFinger	= null;
    //---------------------------------------------------------------------------------------------------------
    [SerializeField] private SpriteRenderer m_Finger	= null;
    //---------------------------------------------------------------------------------------------------------
    private Camera m_MainCam = null;
    private void Start()
    {
    	// Cached once. If there is no main camera at Start, UpCam does nothing for the life of
    	// this object.
    	m_MainCam = Camera.main;
        UpdateShowHand();
    }
    //---------------------------------------------------------------------------------------------------------
    private void UpCam()
    {
    	if (m_MainCam != null)
    	{
            m_Cam.transform.position = m_MainCam.transform.position;
    		m_Cam.orthographicSize = m_MainCam.orthographicSize;
    	}
    }
    //---------------------------------------------------------------------------------------------------------
    private void UpFinger()
    {
    	Vector3 l_Pos;
        if (m_TchMgr != null)
        {
            // Stationnary gives full opacity and ClickDown half; other states keep the last color.
            if (m_TchMgr.CurrentState == MultiTouchMgr.TouchState.Stationnary)
            {
                Color l_Col = Color.white;
                l_Col.a = 1f; 
                m_Finger.color = l_Col;
            }
            else if (m_TchMgr.CurrentState == MultiTouchMgr.TouchState.ClickDown)
            {
                Color l_Col = Color.white;
                l_Col.a = 0.5f; 
                m_Finger.color = l_Col;
            }

            l_Pos = m_TchMgr.MouseWorld();
            // MouseWorld's z is pushed 10 units further, placing the finger at a fixed depth from
            // that point.
            l_Pos.z += 10f;
            m_RootFinger.transform.position = l_Pos;
        }
        else
        {
            // Without a touch manager, the main camera converts the mouse position, and the finger
            // is placed one unit past the camera's z.
            l_Pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            l_Pos.z = Camera.main.transform.position.z+1f;

            m_RootFinger.transform.position = l_Pos;
        }
    }
    //---------------------------------------------------------------------------------------------------------
    private void Update() {
    	// The camera sync and finger move run before the visibility check. A toggle by H below
    	// takes effect in the next frame's UpdateShowHand.
    	UpCam();
    	UpFinger();
        UpdateShowHand();

        if (mTeacherMgr != null)
        {
            if (mTeacherMgr.Active)
            {
                if (Input.GetKeyDown(KeyCode.H))
                {
                    mTeacherMgr.AllowSeeHandMenu = !mTeacherMgr.AllowSeeHandMenu;
                }
            }
        }
    }
    //---------------------------------------------------------------------------------------------------------
    private void UpdateShowHand()
    {
        // A null teacher mode hides the finger. Start also calls this method, so the first frame
        // shows the right state.
        if (mTeacherMgr != null && mTeacherMgr.Active && mTeacherMgr.AllowSeeHandMenu)
        {
            m_RootFinger.SetActive(true);
        }
        else
        {
            m_RootFinger.SetActive(false);
        }
    }
    //*********************************************************************************************************
}
//---------------------------------------------------------------------------------------------------------
}//END OF HERE
//---------------------------------------------------------------------------------------------------------
//*********************************************************************************************************
//#########################################################################################################
//#########################################################################################################
//*********************************************************************************************************
//---------------------------------------------------------------------------------------------------------
//---------------------------------------------------------------------------------------------------------
//---------------------------------------------------------------------------------------------------------
