/*
 * Touchable bumper that reports its state on touch-up through two bool events, one with the state
 * and one with its inverse. It then animates its sprite along local x using an ActionMgr that
 * Start starts, Update ticks and OnDestroy clears. In toggle mode each touch moves the sprite to
 * the other rest position and flips m_IsUp. Otherwise each touch plays a press: a linear move
 * down, a wait of m_ToggleWait, and a bouncing return up. Clearing the manager on every touch
 * cancels any animation still running.
 */
using UnityEngine;
using UnityEngine.Events;
using VALROVIA.Core.Math;

namespace TalreLin.School.Core.Tools.Bumper
{
	public class Bumper : Touchable
	{
		public SpriteRenderer m_SpriteBumper = null;

		[SerializeField]
		private float m_ToggleWait = 0.3f;

		[SerializeField]
		private bool m_IsToggleBumper = false;

		[SerializeField]
		private bool m_IsUp = false;

		public float m_XUp = -1.0f;
		public float m_XDown = 0.0f;

		public Eventbool m_EvtOnSwitch;
		public Eventbool m_EvtOnSwitchInvt;

		private ActionMgr m_ActionMgr = new ActionMgr();

		private float m_LastClickTime = 0.0f;
		private float m_DelayBetweenClick = 0.0f;

		private void Start()
		{
			m_ActionMgr.Start();
		}

		void Update()
		{
			m_ActionMgr.Update();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			m_ActionMgr.Clear();
		}

		public bool IsUp()
		{
			return m_IsUp;
		}

		public override void OnTouchUp()
		{
			base.OnTouchUp();

			if (Time.time < m_LastClickTime + m_DelayBetweenClick)
			{
				return;
			}

			if (m_EvtOnSwitch != null)
			{
				// Both events carry the state from before this touch.
				m_EvtOnSwitch.Invoke(m_IsUp);
			}

			if (m_EvtOnSwitchInvt != null)
			{
				m_EvtOnSwitchInvt.Invoke(!m_IsUp);
			}

			m_ActionMgr.Clear();

			if (m_IsToggleBumper)
			{
				// When m_IsUp is true, the sprite goes down to m_XDown and m_IsUp is left false.
				m_ActionMgr.Add(CreateMovement(m_IsUp, true));

				m_IsUp = !m_IsUp;
			}
			else
			{
				ActionSerie anAction = new ActionSerie();

				anAction.AddAction(CreateMovement(true, false));
				anAction.AddAction(new ActionWait(m_ToggleWait));
				anAction.AddAction(CreateMovement(false, true));

				m_ActionMgr.Add(anAction);
			}
		}

		private ActionMoveGameObject CreateMovement(bool _GoDown, bool _DoBounce)
		{
			// Compute destination according to up/down
			float aDestinationX = m_XUp;
			if (_GoDown)
			{
				aDestinationX = m_XDown;
			}

			// Same position for up or down buttons
			Vector3 aPosition = m_SpriteBumper.transform.localPosition;
			aPosition.x = aDestinationX;

			// Without bounce the movement is linear
			Ease anEasing = Ease.Linear;
			if (_DoBounce)
			{
				anEasing = Ease.BounceOut;
			}

			// Half-second move; only x differs from the current local position.
			var anOutput = new ActionMoveGameObject(m_SpriteBumper.gameObject, anEasing, aPosition, 0.5f, null);
			anOutput.m_AffectLocalPosition = true;

			return anOutput;
		}
	}
}
