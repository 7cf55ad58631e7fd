using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VALROVIA.Core.Math;

namespace TalreLin.School.Activities.Time_MiniGame.View.DateTime
{
    /// <summary>
    /// This class manages the TimeWheelView object.
    /// Attributes:
    ///     - partitions: Number of Partitions of the ring, 12 (hours) , 60 (minutes, seconds).
    ///     - TimeWheelHandle handle: allows the phase degrees to be determined.
    ///     - TextMeshProUGUI texts: text to place at the side of the ring.
    ///     - Image fillFront: Image (front) to control the filling of the time area.
    ///     - Image fillBack: Image (back) to control the filling of the time area.
    ///     - amountFront: clock hands.
    ///     - amountBack: the phase of the watch segment.
    ///     - partitionFillDuration: period of time (seconds) that the segment of the clock takes to pass from one segment to another.
    /// Communication:
    ///     - HandleDragStart: action to indicate the handle start
    ///     - Valuechange: action to indicate the value has changed.
    ///     - HandleDrag: action to indicate that handle is being dragged.
    ///     - HandleDragend: action to indicate the end of drag in handle.
    /// </summary>
    public class TimeWheelView : MonoBehaviour
    {
        #region communication
        public System.Action<float> HandleDragStart;
        public System.Action<float> ValueChange;
        public System.Action<float> HandleDrag;
        public System.Action<float> HandleDragEnd;
        #endregion

        #region parameters
        /// <summary>
        /// This must be nonzero because 360 / partitions is an integer division. 12 gives 30-degree
        /// steps and 60 gives 6-degree steps.
        /// </summary>
        [SerializeField] private int partitions;
        [SerializeField] private TimeWheelHandle handle;
        [SerializeField] private List<TextMeshProUGUI> texts;
        [SerializeField] private Image fillFront;
        [SerializeField] private Image fillBack;
        [SerializeField] private Image arrow;
        [Range(0, 1)]
        [SerializeField] private float amountFront;
        [Range(0, 1)]
        [SerializeField] private float amountBack;
        [SerializeField] private float partitionFillDuration = 0.5f;
        #endregion

        #region vars
        private float amountFrontOld;
        private float amountBackOld;
        private Coroutine amountFrontCoroutine;
        private Coroutine amountBackCoroutine;
        #endregion

        #region properties
        public List<TextMeshProUGUI> Texts { get { return texts; } }
        #endregion

        #region events
        private void OnDragStart(TimeWheelHandle source, float angle)
        {
            if(HandleDragStart != null) { HandleDragStart(angle); }
        }
        private void OnHandleValueChange(TimeWheelHandle source, float angle)
        {
            SetAngleFromHandle(angle);
            if(ValueChange != null) { ValueChange(angle); }
        }
        private void OnDrag(TimeWheelHandle source, float angle)
        {
            if (HandleDrag != null) { HandleDrag(angle); }
        }
        private void OnDragEnd(TimeWheelHandle source, float angle)
        {
            if(HandleDragEnd != null) { HandleDragEnd(angle); }
        }
        #endregion

        #region main
        private void Awake()
        {
            // This overrides any handle assigned in the inspector with the first one among the
            // children.
            handle = GetComponentInChildren<TimeWheelHandle>();
            handle.ValueChange += OnHandleValueChange;
            handle.DragStart += OnDragStart;
            handle.Drag += OnDrag;
            handle.DragEnd += OnDragEnd;
            // The list is rebuilt from every TextMeshProUGUI among the children, replacing the
            // serialized list.
            texts = GetComponentsInChildren<TextMeshProUGUI>().ToList();
        }

        private void Start()
        {
            SetAmountBack(amountBack);
            SetAmountFront(amountFront);
        }

        private void Update()
        {
            UpdateAmountFront();
            UpdateAmountBack();
        }
        #endregion

        #region  public methods
        /// <summary>
        /// Is called when the handle makes a change.
        /// </summary>
        /// <param name="angle">new angle</param>
        public void SetAngleFromHandle(float angle)
        {
            // The back fill follows the exact angle while the front fill snaps down to a whole
            // partition. With 12 partitions, 95 degrees gives 90, which is 0.25.
            SetAmountBack(angle / 360.0f);
            angle = angle - (angle % (360 / partitions));
            SetAmountFront(angle / 360.0f, true);
        }

        /// <summary>
        /// Determine the new angle of the handle.
        /// </summary>
        /// <param name="angle">new angle</param>
        public void SetAngle(float angle)
        {
            // Setting handle.Angle can raise ValueChange, which also runs SetAngleFromHandle with
            // the handle's reported angle.
            handle.Angle = angle;
            SetAmountBack(angle / 360.0f);
            angle = angle - (angle % (360 / partitions));
            SetAmountFront(angle / 360.0f, true);
        }

        /// <summary>
        /// Call this method to establish if the fill should be animated.
        /// </summary>
        /// <param name="amount">Quantity</param>
        /// <param name="animate">true if you want the animation behind the fill</param>
        private void SetAmountFront(float amount, bool animate = false)
        {
            // The old value is updated after each set, so Update only reacts to changes made
            // elsewhere, such as inspector edits.
            amountFront = amount;
            if (animate && amountFront != amountFrontOld)
            {
                // Stops the running fill before starting a new one, so only one coroutine animates
                // each image.
                if (amountFrontCoroutine != null) { StopCoroutine(amountFrontCoroutine); }
                amountFrontCoroutine = StartCoroutine(FillAnimation(fillFront, fillFront.fillAmount, amount, partitionFillDuration));
            }
            else
            {
                fillFront.fillAmount = amount;
            }
            amountFrontOld = amount;
        }
        /// <summary>
        /// Call this method to establish if the fill should be animated.
        /// </summary>
        /// <param name="amount">Quantity</param>
        /// <param name="animate">true if you want the animation behind the fill</param>
        private void SetAmountBack(float amount, bool animate = false)
        {
            amountBack = amount;
            if (animate && amountBack != amountBackOld)
            {
                if (amountBackCoroutine != null) { StopCoroutine(amountBackCoroutine); }
                // The back fill uses a fixed 0.5 s rather than partitionFillDuration.
                amountBackCoroutine = StartCoroutine(FillAnimation(fillBack, fillBack.fillAmount, amount, 0.5f));
            }
            else
            {
                fillBack.fillAmount = amount;
            }
            amountBackOld = amount;
        }
        #endregion

        #region private methods
        /// <summary>
        /// If you detected a change in amoutFront, then update it.
        /// </summary>
        private void UpdateAmountFront()
        {
            if (amountFront != amountFrontOld)
            {
                SetAmountFront(amountFront, true);
            }
        }

        /// <summary>
        /// If you detected a change in amoutBack, then update it.
        /// </summary>
        private void UpdateAmountBack()
        {
            if (amountBack != amountBackOld)
            {
                SetAmountBack(amountBack, true);
            }
        }
        #endregion
        
        /// <summary>
        /// Animates the transition from one angle to an other in filling.
        /// You do not need to call directly, use the public methods.
        /// </summary>
        /// <param name="image">The image to animate.</param>
        /// <param name="from">Start amount</param>
        /// <param name="to">End amount</param>
        /// <param name="duration">Duration of the animation in seconds, if equal to 0 then it is immediate.</param>
        /// <param name="ease">Interpolation function</param>
        private IEnumerator FillAnimation(Image image, float from, float to, float duration, Ease ease = Ease.Linear)
        {
            float elapsed = 0.0f;
            // This detects wrapping past the top. With 12 partitions, minimumAngle is 30 and over
            // is about 0.9167.
            float minimumAngle = 360 / partitions;
            float over = (360 - minimumAngle) / 360 - Mathf.Epsilon;
            bool done = false;
            // Going from nearly full to 0 animates forward to 1 and then clears, so the fill does
            // not sweep backwards around the ring.
            if (to == 0 && from > 0 && from >= over)
            {
                while (elapsed < duration)
                {
                    elapsed = Mathf.Clamp(elapsed + Time.deltaTime, 0.0f, duration);
                    float extent = 1.0f - from;
                    image.fillAmount = Interpolation.Interpolate(from, from + extent, elapsed, duration, ease);
                    yield return null;
                }
                done = true;
            }
            if(done)
            {
                // After the wrap the normal pass is skipped, and the fill ends at exactly 0.
                duration = 0;
                image.fillAmount = 0;
            }
            elapsed = 0.0f;
            // With a duration of 0 the loop never runs and the image is set to the target directly.
            while (elapsed < duration)
            {
                elapsed = Mathf.Clamp(elapsed + Time.deltaTime, 0.0f, duration);
                float extent = to - from;
                image.fillAmount = Interpolation.Interpolate(from, from + extent, elapsed, duration, ease);
                yield return null;
            }
            image.fillAmount = to;
        }
    }
}
