/*
 * Turns UI pointer events into orders for the controller's current bar. A left or right press
 * sends one sideways order at once, and Update repeats it every 0.3 seconds while the button stays
 * down. The down button switches fast fall on and off, and the rotate button only acts on expand
 * bars.
 */
using UnityEngine;

namespace TalreLin.School.Activities.NoomTetris_MiniGame.Script {
	public class NTButtons : MonoBehaviour {
		bool m_ButtonLeft_IsDown;
		bool m_ButtonRight_IsDown;
		float m_Button_Time;

		// Use this for initialization
		void Start() {
		}

		// Update is called once per frame
		void Update() {
			if (m_ButtonLeft_IsDown || m_ButtonRight_IsDown) {
				if (Time.time > m_Button_Time + 0.3f) {
					// If both flags were set, right would win; OnPointerDown_Direction clears both
					// first, so only one is ever set.
					int _Dir = m_ButtonRight_IsDown ? 1 : -1;
					var CurrentBarre = ScNoomTetris.Inst.GetCurrentBarre();
					if (CurrentBarre != null) CurrentBarre.ReceiveOrderGoSideway(_Dir);
					m_Button_Time = Time.time;

				}
			}
		}
		/// <summary>
		/// Any direction other than 1 counts as left.
		/// </summary>
		public void OnPointerDown_Direction(int Direction) {
			OnPointerUp_StopAll();
			if (Direction == 1) m_ButtonRight_IsDown = true;
			else m_ButtonLeft_IsDown = true;


			var CurrentBarre = ScNoomTetris.Inst.GetCurrentBarre();
			if (CurrentBarre != null) CurrentBarre.ReceiveOrderGoSideway(Direction);
			m_Button_Time = Time.time;
		}

		public void OnPointerUp_StopAll() {
			m_ButtonRight_IsDown = false;
			m_ButtonLeft_IsDown = false;
			// Pushing the repeat time far ahead stops Update from repeating until a new press
			// resets it.
			m_Button_Time = Time.time + 5000;
		}

		public void OnPointerDown_GoDown() {
			var CurrentBarre = ScNoomTetris.Inst.GetCurrentBarre();
			if (CurrentBarre != null) CurrentBarre.ReceiveOrderGoFast(true);
		}

		public void OnPointerUp_GoDown() {
			// Releasing the down button also stops any held direction.
			OnPointerUp_StopAll();
			var CurrentBarre = ScNoomTetris.Inst.GetCurrentBarre();
			if (CurrentBarre != null) CurrentBarre.ReceiveOrderGoFast(false);
		}
		public void OnPointerRotation_GoDown() {
			var CurrentBarre = ScNoomTetris.Inst.GetCurrentBarre();
			if (CurrentBarre != null && CurrentBarre is NTBarreExpand) ((NTBarreExpand)CurrentBarre).ReceiveOrderRotate();
		}
	}
}
