/*
 * Animates a curtain object's horizontal scale through an ActionMgr that Awake starts and Update
 * ticks each frame. Start sizes the curtain renderer to the main orthographic camera. Open, Close
 * and Toogle each clear queued actions and queue one half-second tween.
 */
using UnityEngine;
using VALROVIA.Core;
using VALROVIA.Core.Math;

namespace TalreLin.School.Activities.NumberBond2_Sandbox.Scripts
{
	public class BondCurtains : MonoBehaviour
	{
		[SerializeField] private GameObject m_Curtains;
		[SerializeField] private RendererAnchor m_RA;
		private ActionMgr m_ActMgr = new ActionMgr();
		public bool IsOpen => m_IsOpen;
		private bool m_IsOpen = false;

		[SerializeField] private GameObject m_CurtainRnd;

		[SerializeField] private bool m_IsVertical = true;

		void Awake()
		{
			m_ActMgr.Start();
		}

		void Start()
		{
			Camera cam = Camera.main;
			if (m_IsVertical)
			{
				// Vertical fit is width orthographicSize × aspect and height orthographicSize ×
				// 1.85, so size 5 with aspect 1.6 gives 8 × 9.25.
				m_CurtainRnd.transform.localScale = new Vector3(cam.orthographicSize * cam.aspect, cam.orthographicSize * 1.85f,1);
			}
			else
			{
				m_CurtainRnd.transform.localScale = new Vector3(cam.orthographicSize * cam.aspect * 1.7f, cam.orthographicSize,1);
			}
			m_RA.Compute();
		}

		void Update()
		{
			m_ActMgr.Update();
		}

		public void Open()
		{
			// Clearing first lets a new tween start from wherever an interrupted one stopped,
			// since Open_LL reads the current scale as its start.
			m_ActMgr.Clear();
			m_IsOpen = true;
			m_ActMgr.Add(Open_LL(m_IsOpen,Ease.CircIn));
		}


		public void Close()
		{
			m_ActMgr.Clear();
			m_IsOpen = false;
			m_ActMgr.Add(Open_LL(m_IsOpen, Ease.SineInOut));
		}

		public void Toogle()
		{
			m_ActMgr.Clear();

			if (!m_IsOpen)
			{
				Open();
			}
			else
			{
				Close();
			}
		}

		ActionBase Open_LL(bool _value,Ease _eqt)
		{
			Vector3 from = m_Curtains.transform.localScale;
			// Only x is targeted (1 when opening, 0 when closing), while y and z are driven back
			// to 1.
			Vector3 to = new Vector3(_value ? 1 : 0, 1, 1);

			ActionSerie actSerie = new ActionSerie();

			ActionInterpolateVec3 ActInt = new ActionInterpolateVec3(_eqt, from,to,0.5f);
			ActInt.m_UpdateValue += () =>
			{
				m_Curtains.transform.localScale = ActInt.GetValue();
				m_RA.Compute();
			};
			actSerie.AddAction(ActInt);
			return actSerie;
		}
	}
}
