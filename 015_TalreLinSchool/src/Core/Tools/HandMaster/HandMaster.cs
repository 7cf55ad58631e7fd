/*
 * Draws a finger sprite that follows the pointer during a teacher session. Each frame it copies
 * the main camera's position and orthographic size onto its own camera, moves the finger to the
 * touch manager's world pointer position, and dims it to half alpha while a click is held down.
 * The finger is shown only while teacher mode is active and hand display is allowed. Pressing H
 * during active teacher mode flips that permission.
 */
using UnityEngine;
using TalreLin.AccountServices.TeacherAccess;
using Zenject;
namespace TalreLin.School.Core.Tools.HandMaster
{
	public class HandMaster : MonoBehaviour {
        [Inject]
        private MultiTouchMgr m_TchMgr;
        [Inject]
        private TeacherMode mTeacherMgr;
        [SerializeField]
		private Camera m_Cam;

		//Finger
		[SerializeField]
		private GameObject m_RootFinger = null;

		[SerializeField]
		private SpriteRenderer m_Finger = null;


		private Camera m_MainCam;
		
		private void Start() {
		    m_MainCam = Camera.main;
            UpdateShowHand();
		}

		private void UpCam() {
			if ( m_MainCam != null ) {
				m_Cam.transform.position = m_MainCam.transform.position;
				m_Cam.orthographicSize = m_MainCam.orthographicSize;
			}
		}


		private void UpFinger() {
			if( m_TchMgr != null ) {
				// Touch states other than None and ClickDown keep the last colour.
				if ( m_TchMgr.CurrentState == MultiTouchMgr.TouchState.None ) {
					var t_color = Color.white;
					t_color.a = 1f;
					m_Finger.color = t_color;
				}
				else if ( m_TchMgr.CurrentState == MultiTouchMgr.TouchState.ClickDown ) {
					var t_color = Color.white;
					t_color.a = 0.5f;
					m_Finger.color = t_color;
				}

				var mousePos = m_TchMgr.MouseWorld();
				// The finger sits 10 units further along z than the pointer's world position, so a
				// pointer at z 0 puts the finger at z 10.
				mousePos.z += 10;
				
				m_RootFinger.transform.position = mousePos;
			}

		}

		private void Update() {
			UpCam();
			UpFinger();
            UpdateShowHand();
			if (mTeacherMgr != null && mTeacherMgr.Active && Input.GetKeyDown(KeyCode.H))
			{
				mTeacherMgr.AllowSeeHand = !mTeacherMgr.AllowSeeHand;
			}
		}
		
		private void UpdateShowHand()
		{
            if (mTeacherMgr != null && mTeacherMgr.Active && mTeacherMgr.AllowSeeHand)
            {
                m_RootFinger.SetActive(true);
            }
            else
            {
                m_RootFinger.SetActive(false);
            }
		}
	}
}
