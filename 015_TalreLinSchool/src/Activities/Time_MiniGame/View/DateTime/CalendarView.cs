/*
 * Lays out a month as CalendarDayView cells, highlights every day up to the selected one, and
 * turns pointer gestures on the cells into day-change events. Start gathers the child cells and
 * subscribes to them. SetDayCount numbers the cells, shows only the first N and picks the matching
 * frame, while SetDay fills the back image of cells 1 through day. A press raises DayChangeStart,
 * moving over cells records the last one entered, and a release commits that cell and raises
 * DayChange then DayChangeEnd. Update polls the serialized fields, so inspector edits are applied
 * too.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Activities.Time_MiniGame.View.DateTime
{
    public class CalendarView : MonoBehaviour
    {
        public System.Action<int> DayChangeStart;

        public System.Action<int> DayChange;

        public System.Action<int> DayChangeEnd;

        [SerializeField]
        private Image frame28;

        [SerializeField]
        private Image frame29;

        [SerializeField]
        private Image frame30;

        [SerializeField]
        private Image frame31;

        [Range(28f, 31.0f)]
        [SerializeField]
        private int dayCount = 28;

        [Range(1.0f, 31.0f)]
        [SerializeField]
        private int day = 1;

        [SerializeField]
        private List<CalendarDayView> days;

        private int dayCountOld;
        private int dayOld;
        private CalendarDayView lastEntered;

        void Start()
        {
            // Cell order follows the child order returned by GetComponentsInChildren, and that
            // order decides which cell becomes day 1; inactive children are left out by default.
            days = GetComponentsInChildren<CalendarDayView>().ToList();
            days.ForEach(d =>
            {
                SetListeners(d);
            });
        }

        private void SetListeners(CalendarDayView d)
        {
            d.PointerEnter += OnPointerEnter;
            d.PointerDown += OnPointerDown;
            d.PointerUp += OnPointerUp;
            d.PointerClick += OnPointerClick;
        }

        private void OnPointerClick(CalendarDayView day)
        {
            SetDay(day.Day);
            if (DayChange != null)
            {
                DayChange(this.day);
            }
        }

        private void OnPointerDown(CalendarDayView day)
        {
            if (DayChangeStart != null)
            {
                DayChangeStart(day.Day);
            }
        }

        /// <summary>
        /// Commits the cell the pointer last entered rather than the one released on, so dragging
        /// from day 3 to day 7 selects 7; if no cell was entered since the last release, the
        /// current day is sent again unchanged.
        /// </summary>
        private void OnPointerUp(CalendarDayView d)
        {
            if (lastEntered)
            {
                SetDay(lastEntered.Day);
                lastEntered = null;
            }
            if (DayChange != null)
            {
                DayChange(day);
            }
            if (DayChangeEnd != null)
            {
                DayChangeEnd(day);
            }
        }
        private void OnPointerEnter(CalendarDayView day)
        {
            lastEntered = day;
        }

        void Update()
        {
            UpdateDayCount();
            UpdateDay();
        }

        /// <summary>
        /// SetDay and SetDayCount update the old values themselves, so any call to them also stops
        /// this polling from reapplying the same value.
        /// </summary>
        private void UpdateDay()
        {
            if (day != dayOld)
            {
                SetDay(day);
            }
        }

        private void UpdateDayCount()
        {
            if (dayCount != dayCountOld)
            {
                SetDayCount(dayCount);
            }
        }

        /// <summary>
        /// Example: day 5 gives full back fill on cells 1 to 5 and none on the rest; front fill is
        /// cleared on every cell.
        /// </summary>
        public void SetDay(int day)
        {
            this.day = day;

            int index = 1;
            foreach (CalendarDayView v in days)
            {
                v.SetFillFront(0.0f);
                v.SetFillBack(index <= day ? 1.0f : 0.0f);
                index++;
            }

            dayOld = day;
        }

        public void SetDayCount(int dayCount)
        {
            this.dayCount = dayCount;

            int index = 1;
            foreach (CalendarDayView v in days)
            {
                v.gameObject.SetActive(index <= dayCount);                
                v.Day = index;
                index++;
            }
            // Exactly one frame is shown for counts 28 to 31, and any other count hides all four.
            frame28.gameObject.SetActive(dayCount == 28);
            frame29.gameObject.SetActive(dayCount == 29);
            frame30.gameObject.SetActive(dayCount == 30);
            frame31.gameObject.SetActive(dayCount == 31);

            dayCountOld = dayCount;
        }
    }
}
