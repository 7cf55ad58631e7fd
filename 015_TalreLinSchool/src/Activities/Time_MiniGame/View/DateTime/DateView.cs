/*
 * Shows a date as two rotating wheels (day of week and month), a month calendar and four text
 * labels, and turns the user's drags and taps into date-time events. SetDateTime is how new values
 * arrive: it positions the wheels, resizes and selects the calendar, fills the labels and stores
 * the date. Wheel drags do not store a date here; they raise DateTimeChange, and a listener such
 * as DateTimeViewManager calls SetDateTime back. A closed flag, polled every frame, drives the
 * animator and picks short or full label text.
 */
using TalreLin.School.Activities.Time_MiniGame.View;
using TalreLin.School.Activities.Time_MiniGame.DateTime;
using TalreLin.School.Utilities;
using Zenject;
using VALROVIA.Glocalization;
using System.Globalization;
using UnityEngine;
using VALROVIA.Core.Math;
using UnityEngine.UI;
using TMPro;

namespace TalreLin.School.Activities.Time_MiniGame.View.DateTime
{
    public class DateView : MonoBehaviour
    {
        public System.Action<System.DateTime> DateTimeChangeStart;

        public System.Action<System.DateTime> DateTimeChange;

        public System.Action<System.DateTime> DateTimeChangeEnd;

        [Header("Dependencies")]
        [SerializeField]
        private Animator animator;

        [SerializeField]
        private TimeWheelView dayOfWeek;
        [SerializeField]
        private CalendarView dayOfMonth;
        [SerializeField]
        private TimeWheelView month;

        [SerializeField]
        private Text dayOfWeekText;
        [SerializeField]
        private Text dayOfMonthText;
        [SerializeField]
        private Text monthText;
        [SerializeField]
        private Text yearText;

        [SerializeField]
        private Button button;
        public Button Button
        {
            get
            {
                return button;
            }
        }

        [Header("Parameters")]
        [SerializeField]
        private bool closed;
        private bool closedOld;

        /// <summary>
        /// Last date applied; drag start and end events report this value, and the drag handlers
        /// compute new dates from it.
        /// </summary>
        private System.DateTime dt;

        [Inject]
        private LocaleManager localeManager;

        private void Start()
        {
            // Reads the initial state from the animator, so the first Update does not send a
            // change.
            closed = animator.GetBool("close");
            closedOld = closed;

            // MONTH TEXTS
            int index = 1;
            foreach (TextMeshProUGUI t in month.Texts)
            {
                // Labels each month-wheel slot with the first letter of its invariant-culture
                // abbreviated name, starting from January; the year only serves to build a valid
                // date.
                t.text = new System.DateTime(2000, index, 1).ToString("MMM", CultureInfo.InvariantCulture).Substring(0,1);
                index++;
            }

            // DAY OF WEEK TEXTS
            index = 3; //Monday index starts
            foreach(TextMeshProUGUI t in dayOfWeek.Texts)
            {
                // Consecutive days give invariant three-letter weekday names, one per wheel slot
                // in slot order.
                t.text = new System.DateTime(2017, 4, index).ToString("ddd", CultureInfo.InvariantCulture);
                index++;
            }

            dayOfWeek.HandleDragStart += OnHandleDragStart;
            dayOfWeek.HandleDrag += OnDayOfWeekDrag;
            dayOfWeek.HandleDragEnd += OnHandleDragEnd;

            month.HandleDragStart += OnHandleDragStart;
            month.HandleDrag += OnMonthDrag;
            month.HandleDragEnd += OnHandleDragEnd;

            dayOfMonth.DayChangeStart += OnDayChangeStart;
            dayOfMonth.DayChange += OnDayChange;
            dayOfMonth.DayChangeEnd += OnDayChangeEnd;
        }

        private void Update()
        {
            UpdateClosed();
        }


        /// <summary>
        /// Open and Close only set the flag and the raycast blocking; the animator follows on the
        /// next Update through UpdateClosed.
        /// </summary>
        public void Open()
        {
            closed = false;
            GetComponentInChildren<Mask>().GetComponent<CanvasGroup>().blocksRaycasts = true;
        }

        public void Close()
        {
            closed = true;
            GetComponentInChildren<Mask>().GetComponent<CanvasGroup>().blocksRaycasts = false;
        }

        public bool IsOpened()
        {
            return !closed;
        }

        public void SetDateTime(System.DateTime dt)
        {
            var culture = localeManager.CurrentLocaleUI.CultureInfo;

            dayOfWeek.SetAngle(DateTimeUtil.GetDayOfWeekAngle(dt));
            // The calendar is resized before the day is set, so cell numbering and visibility
            // match the month, for example 29 cells for February in a leap year.
            dayOfMonth.SetDayCount(System.DateTime.DaysInMonth(dt.Year, dt.Month));
            dayOfMonth.SetDay(dt.Day);
            month.SetAngle(DateTimeUtil.GetMonthAngle(dt));

            // Closed panels show abbreviated names and open panels show full names, in the
            // LocaleManager's current UI culture; after an Open or Close, the labels change only
            // on the next SetDateTime call.
            dayOfWeekText.text = closed ? DateTimeUtil.GetAbbreviatedDayOfWeek(dt, culture) : DateTimeUtil.GetFullDayOfWeek(dt, culture);
            
            dayOfMonthText.text = dt.Day.ToString();
            monthText.text = closed ? DateTimeUtil.GetAbbreviatedMonth(dt, culture) : DateTimeUtil.GetFullMonth(dt, culture);            
            yearText.text = dt.Year.ToString();

            this.dt = dt;
        }

        /// <summary>
        /// Right-aligns the labels when closed and centers them when open, then refreshes the month
        /// and weekday text from the stored date, using the overloads that take no culture.
        /// </summary>
        public void SetLabelProperties()
        {
            if (closed)
            {
                dayOfWeekText.alignment = TextAnchor.MiddleRight;
                dayOfMonthText.alignment = TextAnchor.MiddleRight;
                monthText.alignment = TextAnchor.MiddleRight;
                yearText.alignment = TextAnchor.MiddleRight;

                monthText.text = closed ? DateTimeUtil.GetAbbreviatedMonth(dt) : DateTimeUtil.GetFullMonth(dt);
                dayOfWeekText.text = closed ? DateTimeUtil.GetAbbreviatedDayOfWeek(dt) : DateTimeUtil.GetFullDayOfWeek(dt);
            }
            else
            {
                dayOfWeekText.alignment = TextAnchor.MiddleCenter;
                dayOfMonthText.alignment = TextAnchor.MiddleCenter;
                monthText.alignment = TextAnchor.MiddleCenter;
                yearText.alignment = TextAnchor.MiddleCenter;

                monthText.text = closed ? DateTimeUtil.GetAbbreviatedMonth(dt) : DateTimeUtil.GetFullMonth(dt);
                dayOfWeekText.text = closed ? DateTimeUtil.GetAbbreviatedDayOfWeek(dt) : DateTimeUtil.GetFullDayOfWeek(dt);
            }
        }

        private void UpdateClosed()
        {
            if (closed != closedOld)
            {
                animator.SetBool("close", closed);
                closedOld = closed;
            }
        }

        private void OnDayChangeStart(int day)
        {
            if (DateTimeChangeStart != null)
            {
                DateTimeChangeStart(dt);
            }
        }

        private void OnDayChange(int day)
        {
            if (DateTimeChange != null)
            {
                // Builds the new date only when someone listens. The time of day is kept to the
                // second, and the day comes from a calendar cell, which SetDayCount limits to the
                // month's length.
                dt = new System.DateTime(dt.Year, dt.Month, day, dt.Hour, dt.Minute, dt.Second);

                DateTimeChange(dt);
            }
        }

        private void OnDayChangeEnd(int day)
        {
            if (DateTimeChangeEnd != null)
            {
                DateTimeChangeEnd(dt);
            }
        }

        private void OnHandleDragStart(float angle)
        {
            if (DateTimeChangeStart != null)
            {
                DateTimeChangeStart(dt);
            }
        }

        /// <summary>
        /// Converts the wheel angle into a date based on the stored one; the stored value changes
        /// only when a listener calls SetDateTime.
        /// </summary>
        private void OnDayOfWeekDrag(float angle)
        {
            if (DateTimeChange != null)
            {
                DateTimeChange(DateTimeUtil.ChangeDateTimeFromAngleDayOfWeek(dt, angle));
            }
        }

        private void OnMonthDrag(float angle)
        {
            if (DateTimeChange != null)
            {
                DateTimeChange(DateTimeUtil.ChangeDateTimeFromAngleMonth(dt, angle));
            }
        }

        private void OnHandleDragEnd(float angle)
        {
            if (DateTimeChangeEnd != null)
            {
                DateTimeChangeEnd(dt);
            }
        }
    }
}
