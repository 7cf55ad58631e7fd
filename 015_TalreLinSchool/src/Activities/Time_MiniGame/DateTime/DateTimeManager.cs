/*
 * Keeps a simulated clock for the time mini-game. It starts at the system's local time and
 * advances by each frame's real delta. Other scripts, reaching it through the static instance set
 * in Awake, can set, freeze or pause it. SetDateTime also stops ticking for half a second by
 * default. Pauses nest through a counter, so each PushPause needs a matching PopPause. An optional
 * debug panel shows the fields, and held buttons step them.
 */
using System;
using UnityEngine;

namespace TalreLin.School.Activities.Time_MiniGame.DateTime {
	public class DateTimeManager : MonoBehaviour {
		/// <summary>
		/// Set in Awake with no check, so with several managers the last one to wake is the one
		/// returned.
		/// </summary>
		private static DateTimeManager instance;

		private System.DateTime dateTime;
		/// <summary>
		/// Starts at -3 with a zero duration, so IsFreezed tests Time.time &lt;= -3 and the clock
		/// ticks from the first frame.
		/// </summary>
		private float freezeStartTime = -3;
		private float freezeDuration;
		/// <summary>
		/// Count of outstanding PushPause calls; paused clears only when it returns to zero.
		/// </summary>
		int pauseStack;

		[SerializeField]
		private bool paused;

		public static DateTimeManager GetInstance() {
			return instance;
		}

		public bool Paused { get => paused; private set => paused = value; }

		private void Awake() {
			instance = this;
		}

		[Header("Debug Options")]
		[SerializeField]
		bool showDebugGUI;

		[SerializeField]
		int slowDownGUI = 4;

		void Start() {
			dateTime = System.DateTime.Now;
			// The debug panel uses fixed Rects only, so the layout pass is turned off while it is
			// shown.
			useGUILayout = !showDebugGUI;
		}

		void Update() {
			if (paused || IsFreezed())
				return;
			// The delta is rounded to whole milliseconds each frame: 0.0167 s adds 17 ms, so the
			// clock can drift slightly from real time.
			dateTime += new TimeSpan(0, 0, 0, 0, Mathf.RoundToInt(Time.deltaTime * 1000));
		}

		public System.DateTime GetDateTime() {
			return dateTime;
		}

		public void SetDateTime(System.DateTime dt) {
			dateTime = dt;
			Freeze();
		}

		public void Freeze(float duration = 0.5f) {
			freezeStartTime = Time.time;
			freezeDuration = duration;
		}

		public bool IsFreezed() {
			// The end is inclusive: Freeze at Time.time 10 with 0.5 keeps ticking stopped through
			// 10.5.
			return Time.time <= freezeStartTime + freezeDuration;
		}

		private void OnGUI() {
			if (!showDebugGUI)
				return;

			// Cycles 0 to 7, so a held RepeatButton changes the value on one OnGUI call in eight.
			slowDownGUI++; slowDownGUI %= 8;

			int posX = 20;
			int posY = 410;

			int sizeX = 60;
			int sizeY = 20;
			int sizeButton = 15;

			// Year
			GUI.TextArea(new Rect(posX, posY, sizeX, sizeY), dateTime.Year.ToString());
			posX += sizeX;

			// Month
			GUI.TextArea(new Rect(posX, posY, sizeX, sizeY), dateTime.Month.ToString());
			posX += sizeX;

			// Day of month
			GUI.TextArea(new Rect(posX, posY, sizeX, sizeY), dateTime.Day.ToString());
			posX += sizeX;

			// Day of week
			GUI.TextArea(new Rect(posX, posY, sizeX, sizeY), dateTime.DayOfWeek.ToString());
			if (GUI.RepeatButton(new Rect(posX + 10, posY + sizeY + 5, sizeButton, sizeButton), "<") && slowDownGUI == 0)
				dateTime += new TimeSpan(1, 0, 0, 0);
			if (GUI.RepeatButton(new Rect(posX + sizeX - sizeButton - 10, posY + sizeY + 5, sizeButton, sizeButton), ">") && slowDownGUI == 0)
				dateTime += new TimeSpan(-1, 0, 0, 0);
			posX += sizeX;

			// Hour
			GUI.TextArea(new Rect(posX, posY, sizeX, sizeY), dateTime.Hour.ToString() + "h");
			if (GUI.RepeatButton(new Rect(posX + 10, posY + sizeY + 5, sizeButton, sizeButton), "<") && slowDownGUI == 0)
				dateTime += new TimeSpan(0, 1, 0, 0);
			if (GUI.RepeatButton(new Rect(posX + sizeX - sizeButton - 10, posY + sizeY + 5, sizeButton, sizeButton), ">") && slowDownGUI == 0)
				dateTime += new TimeSpan(0, -1, 0, 0);
			posX += sizeX;

			// Minute
			GUI.TextArea(new Rect(posX, posY, sizeX, sizeY), dateTime.Minute.ToString() + "mn");
			if (GUI.RepeatButton(new Rect(posX + 10, posY + sizeY + 5, sizeButton, sizeButton), "<") && slowDownGUI == 0)
				dateTime += new TimeSpan(0, 0, 1, 0);
			if (GUI.RepeatButton(new Rect(posX + sizeX - sizeButton - 10, posY + sizeY + 5, sizeButton, sizeButton), ">") && slowDownGUI == 0)
				dateTime += new TimeSpan(0, 0, -1, 0);
			posX += sizeX;

			// Second
			GUI.TextArea(new Rect(posX, posY, sizeX, sizeY), dateTime.Second.ToString() + "sec");
			if (GUI.RepeatButton(new Rect(posX + 10, posY + sizeY + 5, sizeButton, sizeButton), "<") && slowDownGUI == 0)
				dateTime += new TimeSpan(0, 0, 0, 1);
			if (GUI.RepeatButton(new Rect(posX + sizeX - sizeButton - 10, posY + sizeY + 5, sizeButton, sizeButton), ">") && slowDownGUI == 0)
				dateTime += new TimeSpan(0, 0, 0, -1);
		}

		public void PushPause() {
			pauseStack++;
			paused = true;
		}

		public void PopPause() {
			pauseStack--;
			// Extra PopPause calls are clamped at zero, so the next PushPause still needs only one
			// pop.
			pauseStack = pauseStack < 0 ? 0 : pauseStack;
			if (pauseStack == 0)
				paused = false;
		}
	}
}
