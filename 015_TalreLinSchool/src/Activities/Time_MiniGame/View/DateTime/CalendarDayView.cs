/*
 * Represents one day cell of a calendar. It shows the day number, drives the fill amounts of two
 * Image layers, and forwards Unity pointer events as C# events that carry the cell itself, so a
 * parent such as CalendarView can tell which cell was touched. The two fill values live in
 * serialized fields and are reapplied every frame.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace TalreLin.School.Activities.Time_MiniGame.View.DateTime
{
    public class CalendarDayView : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler, IPointerUpHandler, IPointerDownHandler
    {
        [SerializeField]
        private Image fillFront;
        
        [SerializeField]
        private Image fillBack;

        [SerializeField]
        private TextMeshProUGUI text;

        public System.Action<CalendarDayView> PointerEnter;

        public System.Action<CalendarDayView> PointerDown;

        public System.Action<CalendarDayView> PointerUp;

        public System.Action<CalendarDayView> PointerClick;

        [SerializeField]
        private int day;
        /// <summary>
        /// Setting Day also rewrites the label, so the shown number matches the value; editing the
        /// field directly in the inspector does not refresh the text.
        /// </summary>
        public int Day
        {
            get
            {
                return day;
            }
            set
            {
                day = value;
                SetDayText(day);
            }
        }

        [Range(0.0f, 1.0f)]
        [SerializeField]
        private float fillFrontAmount;

        [Range(0.0f, 1.0f)]
        [SerializeField]
        private float fillBackAmount;

        /// <summary>
        /// Reapplies the stored amounts every frame, so inspector edits of the two serialized
        /// fields show up at runtime.
        /// </summary>
        public void Update()
        {
            SetFillFront(fillFrontAmount);
            SetFillBack(fillBackAmount);
        }

        /// <summary>
        /// Stores the amount as well as applying it; without the store, the next Update would push
        /// the old serialized value back onto the image.
        /// </summary>
        public void SetFillFront(float amount)
        {
            fillFront.fillAmount = amount;
            fillFrontAmount = amount;
        }
        public void SetFillBack(float amount)
        {
            fillBack.fillAmount = amount;
            fillBackAmount = amount;
        }

        public void SetDayText(int day)
        {
            text.text = day.ToString();
        }

        /// <summary>
        /// Each pointer handler raises its event only when something is subscribed, and passes this
        /// cell as the sender.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (PointerEnter != null)
            {
                PointerEnter(this);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (PointerClick != null)
            {
                PointerClick(this);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (PointerUp != null)
            {
                PointerUp(this);
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (PointerDown != null)
            {
                PointerDown(this);
            }
        }
    }
}
