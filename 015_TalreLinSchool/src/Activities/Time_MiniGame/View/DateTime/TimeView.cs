using TalreLin.School.Activities.Time_MiniGame.DateTime;
using TalreLin.AccountServices.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Activities.Time_MiniGame.View.DateTime
{
    /// <summary>
    /// This class manages the TimeView
    /// Attributes:
    ///     Dependencies:
    ///     - Animator animator: animator to show and hide the panel.
    ///     - TimeWheelView Ex /Hour/Minute/Second WheelView: 
    ///             To control that each ring supports hours (0-11), minutes (0-59), seconds (0-59).
    ///     - Text Ex Hours/Minutes/Seconds Label: labels to show (hours/minutes/seconds).
    ///     - Text Ex Hours/Minutes/Seconds Value: labels to show  the value (hours/minutes/seconds).
    ///     - Button button
    ///     - Parameters
    ///         - ContineousHours: Determine if the hours have visual continuity, or if they stop when the hour changes.
    ///         - Hours24: Determine if the clock uses the 24 hour format.
    ///  Communication:
    ///     - DateTimeChangeStart: action to display information that the user has started changing the time.
    ///     - DateTimeChange: action to display information that the user has changed the time.
    ///     - DateTimeChangeEnd: action to display information that the user has stopped changing the time.
    /// </summary>
    public class TimeView : MonoBehaviour
    {
        #region communication
        /// <summary>
        /// Listeners receive the time held in dt, which changes only through SetDateTime.
        /// </summary>
        public System.Action<System.DateTime> DateTimeChangeStart;
        public System.Action<System.DateTime> DateTimeChange;
        public System.Action<System.DateTime> DateTimeChangeEnd;
        #endregion

        #region parameters
        [Header("Dependencies")]
        [SerializeField] private Animator animator;
        [SerializeField] private TimeWheelView hoursWheel;
        [SerializeField] private TimeWheelView minutesWheel;
        [SerializeField] private TimeWheelView secondsWheel;
        [SerializeField] private Text hoursLabel;
        [SerializeField] private Text minutesLabel;
        [SerializeField] private Text secondsLabel;
        [SerializeField] private Text hoursValue;
        [SerializeField] private Text minutesValue;
        [SerializeField] private Text secondsValue;
        [SerializeField] private Button button;
        [Header("Parameters")]
        [SerializeField] private bool continuousHours = true;
        [SerializeField] private bool continuousMinutes = false;
        [SerializeField] private bool hours24 = true;
        [SerializeField] private bool closed = false;
        #endregion

        #region local vars
        private bool closedOld;
        private System.DateTime dt;
        #endregion

        #region main
        
        /// <summary>
        /// Reads the animator's "close" flag first so the panel keeps its scene state and
        /// UpdateClosed does not fire on the first frame.
        /// </summary>
        void Start()
        {
            closed = animator.GetBool("close");
            // The labels start unabbreviated; Close switches them to the short forms.
            closedOld = closed;
            UpdateTimeLabels(false);

            // All three rings share the start and end handlers, so those report the stored dt
            // whichever ring is dragged.
            secondsWheel.HandleDragStart += OnHandleDragStart;
            secondsWheel.HandleDrag += OnSecondsDrag;
            secondsWheel.HandleDragEnd += OnHandleDragEnd;
            minutesWheel.HandleDragStart += OnHandleDragStart;
            minutesWheel.HandleDrag += OnMinutesDrag;
            minutesWheel.HandleDragEnd += OnHandleDragEnd;
            hoursWheel.HandleDragStart += OnHandleDragStart;
            hoursWheel.HandleDrag += OnHoursDrag;
            hoursWheel.HandleDragEnd += OnHandleDragEnd;           
        }

        void Update()
        {
            UpdateClosed();
        }


        /// <summary>
        /// Writes to the animator only when closed has changed, not every frame. This lets Open and
        /// Close set the field without touching the animator.
        /// </summary>
        private void UpdateClosed()
        {
            if(closed != closedOld)
            {
                animator.SetBool("close", closed);
                closedOld = closed;
            }
        }

        /// <summary>
        /// Open panel.
        /// </summary>
        public void Open()         
        {
            // Turns raycast blocking on for the masked content so the rings take input again. This
            // needs a Mask with a CanvasGroup on the same object among the children.
            GetComponentInChildren<Mask>().GetComponent<CanvasGroup>().blocksRaycasts = true;
            closed = false;
            UpdateTimeLabels(false);
        }

        /// <summary>
        /// Close panel.
        /// </summary>
        public void Close()
        {
            // Stops the masked content from taking pointer input while the panel is closed.
            GetComponentInChildren<Mask>().GetComponent<CanvasGroup>().blocksRaycasts = false;
            closed = true;
            UpdateTimeLabels(true);
        }

        /// <summary>
        /// Indicates whether TimeView is opened.
        /// </summary>
        /// <returns>true if opened</returns>
        public bool IsOpened()
        {
            return !closed;
        }
        #endregion

        #region public methods
        /// <summary>
        /// Change the current settings time.
        /// </summary>
        /// <param name="dt"></param>
        public void SetDateTime(System.DateTime dt)
        {
            // negotiate the use of a 24h clock and continuous times.
            int h = dt.Hour;
            // Only hours above 12 are shifted, so 13 shows as 1, while 0 and 12 stay as they are.
            if (!hours24 && dt.Hour > 12) { h -= 12; }
                       
            hoursWheel.SetAngle(DateTimeUtil.GetHourAngle(dt, continuousHours));
            hoursValue.text = "" + h;
            int m = (dt.Minute);
            minutesWheel.SetAngle(DateTimeUtil.GetMinuteAngle(dt, continuousMinutes));
            minutesValue.text = "" + m;
            int s = dt.Second;
            // The seconds ring is linear with no continuity option: 30 s gives 180 degrees.
            secondsWheel.SetAngle(360 * (s / 60.0f));
            secondsValue.text = "" + s;
            // Stored last; every drag handler builds its new time from this value.
            this.dt = dt;
        }

        /// <summary>
        /// Get the button.
        /// </summary>
        public Button Button
        {
            get { return button; }
        }
        #endregion

        #region private methods
        private void UpdateTimeLabels(bool abbreviated)
        {
            hoursLabel.text = LegacyLocalizationManager.Get(abbreviated ? "Gym.Activity.TimeMiniGame.HoursAbbreviated" : "Gym.Activity.TimeMiniGame.Hours");
            minutesLabel.text = LegacyLocalizationManager.Get(abbreviated ? "Gym.Activity.TimeMiniGame.MinutesAbbreviated" : "Gym.Activity.TimeMiniGame.Minutes");
            secondsLabel.text = LegacyLocalizationManager.Get(abbreviated ? "Gym.Activity.TimeMiniGame.SecondsAbbreviated" : "Gym.Activity.TimeMiniGame.Seconds");
        }

        private void OnHandleDragStart(float angle)
        {
            // Start and end report the stored time, not the handle angle passed in.
            if(DateTimeChangeStart != null) { DateTimeChangeStart(dt); }
        }
        private void OnSecondsDrag(float angle)
        {
            // The new time is computed from the stored dt and passed on, but dt itself is not
            // changed here.
            if (DateTimeChange != null) { DateTimeChange(DateTimeUtil.ChangeDateTimeFromAngleSecond(dt, angle)); }
        }
        private void OnMinutesDrag(float angle)
        {
            if (DateTimeChange != null) { DateTimeChange(DateTimeUtil.ChangeDateTimeFromAngleMinute(dt, angle)); }
        }
        private void OnHoursDrag(float angle)
        {
            if (DateTimeChange != null) { DateTimeChange(DateTimeUtil.ChangeDateTimeFromAngleHour(dt, angle)); }
        }
        private void OnHandleDragEnd(float angle)
        {
            if (DateTimeChangeEnd != null) { DateTimeChangeEnd(dt); }
        }
        #endregion
    }
}
