/*
 * Drives an NbrDrawMgr area in which the player traces a figure over a chest tray or a transfo,
 * using a small state machine. Create must run first to bind the area and hide it. One of the
 * StartDrawArea variants then centres and scales the area on its target, picks the figure and
 * value, and sets State.Starting. Update, called each frame by the owner, forwards ManualUpdate to
 * the area, starts the tutor once m_DelayStarting seconds have passed, and moves to State.Complete
 * when the area reports completion. Close and HideDrawArea both return it to NotVisible.
 */
using UnityEngine;

namespace VALROVIA.Basket
{
	public class BkDrawLetter {

		/// <summary>
		/// Seconds between entering Starting and starting the tutor. The delayed variants overwrite
		/// it, and the new value stays for later starts.
		/// </summary>
		float m_DelayStarting = 0.5f;

		public void Close()
		{
			m_State = State.NotVisible;
			// Close deactivates the area's GameObject, whereas HideDrawArea leaves it active and
			// only moves it away.
			m_DrawArea.gameObject.SetActive (false);
		}

		public State m_State;
		NbrDrawMgr m_DrawArea;

		public BkTrayBase m_LinkedTray;

		public void SetStatePreTutor()
		{
			m_State = State.PreTutor;
			m_DrawArea.StartPreTutor ();
			m_DrawArea.gameObject.SetActive (true);

		}

		float m_StartTime;

		public int m_NumberToDraw;

		public void Create (NbrDrawMgr _DrawArea) {
			m_DrawArea = _DrawArea;

			m_State = State.NotVisible;
			m_DrawArea.gameObject.SetActive (false);
		}

		public void Update ()
		{
			// Only NotVisible and Complete stop the per-frame update. PreTutor, Starting, Drawable
			// and Wrong all keep forwarding ManualUpdate.
			if ( m_State != State.NotVisible && m_State != State.Complete)
			{
                m_DrawArea.ManualUpdate ();

				if ( m_State == State.Starting)
				{
					// For example, started at 10.0 with a delay of 0.5, the tutor begins on the
					// first frame after 10.5.
					if ( Time.time > m_StartTime + m_DelayStarting)
					{
						m_DrawArea.StartTutor ();
						m_State = State.Drawable;
					}
				}

                // This is checked after the Starting transition, so completion can be recorded on
                // the same frame.
                if ( m_DrawArea.IsComplete() )
				{
					m_State = State.Complete;
				}
			}
		}

		public void HideDrawArea()
		{
			m_State = State.NotVisible;
			// Shifts the area 100 local units along x while keeping it active.
			m_DrawArea.transform.localPosition = new Vector3 (100f, 0f, 0f);
		}

		public void StartDrawAreaDelayed(BkTrayMgr _TrayMgr, int Col, int Lin, float Delay)
		{
			m_State = State.PreStarting;
			m_StartTime = Time.time;
			m_DelayStarting = Delay;

			// StartDrawArea then sets Starting and resets m_StartTime, so this variant's only
			// lasting effect is the stored Delay.
			StartDrawArea (_TrayMgr, Col, Lin);
		}

		public void StartDrawArea(BkTrayMgr _TrayMgr, int Col, int Lin)
		{
			BkTray _Tray = _TrayMgr.GetTray (Col, Lin);
			m_LinkedTray = _Tray;

			Vector3 LocalExternMin = _Tray.GetLocalExternMin ();
			Vector3 LocalExternMax = _Tray.GetLocalExternMax ();

			Vector3 LocalSize = LocalExternMax - LocalExternMin;

			// Centres the area on the tray's extern bounds and scales it by the smaller side. A 2
			// by 1.5 box gives a scale of 1.5.
			m_DrawArea.transform.localPosition = 0.5f * (LocalExternMin + LocalExternMax);
			float CmptScale = Mathf.Min (LocalSize.x, LocalSize.y);
			m_DrawArea.transform.localScale = new Vector3 (CmptScale, CmptScale, 1f);
			m_DrawArea.m_Tutor_Speed = 1f;

            m_DrawArea.gameObject.SetActive(true);

            BkSoundMgr.Inst.PlaySound("ChestClose", 0.1f);

            m_NumberToDraw = (_Tray as BkTrayChest).GetGoalValue();
			
            NbrDrawLetter _DrawLetter = NbDrawLetterBk.GetLetter (m_NumberToDraw, 0.05f, -1f);

			// The value passed is the goal scaled by the column's power of ten. A goal of 3 in
			// column 2 gives 3 × 100 = 300.
			m_DrawArea.SetLetter (_DrawLetter, BkBasket2.Inst.GetCurrentModel ().GetColor (), m_NumberToDraw * Mathf.RoundToInt( Mathf.Pow( 10f, (float) Col)), 0f, 0f);

			m_State = State.Starting;
			m_StartTime = Time.time;

			m_DrawArea.GetComponent<BoxCollider> ().size = new Vector3 (1f, 1f, 0.1f);
		}

		public void StartDrawAreaDelayed(BkTransfo2 transfo, float Delay)
		{
			m_State = State.PreStarting;
			m_StartTime = Time.time;
			m_DelayStarting = Delay;

			StartDrawArea (transfo);
		}

		public void StartDrawArea(BkTransfo2 transfo)
		{
			m_LinkedTray = transfo;

			Vector3 CenterPos = transfo.GetLocalPos ();

			// The box spans the radius on each side of the centre, and both corners sit one unit
			// lower in z. Width 2r gives a scale of 2r.
			Vector3 LocalExternMin = CenterPos - new Vector3 (transfo.m_RadiusInt, transfo.m_RadiusInt, 1f);
			Vector3 LocalExternMax = CenterPos + new Vector3 (transfo.m_RadiusInt, transfo.m_RadiusInt, -1f);

			Vector3 LocalSize = LocalExternMax - LocalExternMin;

			m_DrawArea.transform.localPosition = 0.5f * (LocalExternMin + LocalExternMax);
			float CmptScale = Mathf.Min (LocalSize.x, LocalSize.y);
			m_DrawArea.transform.localScale = new Vector3 (CmptScale, CmptScale, 1f);
			m_DrawArea.m_Tutor_Speed = 2f;

			m_DrawArea.gameObject.SetActive (true);

            BkSoundMgr.Inst.PlaySound("ChestClose", 0.1f);

            // A transfo always asks for a traced "1", valued by its m_ColumnPowerHigh column.
            m_NumberToDraw = 1;

			NbrDrawLetter _DrawLetter = NbDrawLetterBk.GetLetter_LL ("1", 0.05f, 0.05f);

			m_DrawArea.SetLetter (_DrawLetter, BkBasket2.Inst.GetCurrentModel ().GetColor (), BkMathFunc.GetValueOfColumn (transfo.m_ColumnPowerHigh), 0f, 0f);

			m_State = State.Starting;
			m_StartTime = Time.time;

			// The collider is larger than the 1 by 1 used for chests.
			m_DrawArea.GetComponent<BoxCollider> ().size = new Vector3 (1.9f, 1.9f, 0.1f);
		}

		public Transform GetTransform()
		{
			return m_DrawArea.transform;
		}

		public enum State {
			NotVisible,
			PreTutor,
			PreStarting,
			Starting,
			Drawable,
			Complete,
			Wrong,
		}
	}

}
