using UnityEngine;
using UnityEngine.EventSystems;

namespace TalreLin.School.Activities.Time_MiniGame.View.DateTime
{
    /// <summary>
    /// This class manages the TimeWheelHande
    /// Attributes:
    ///     - angle: current angle in degrees, can be negative.
    ///     - canvas: reference to the canvas.
    ///     - Delegate declarations:
    ///             - TimeWheelHandleEvent(TimeWheelHandle source, float angle).
    ///     - Communication:
    ///             - DragStart: action to detect the start drag.
    ///             - Drag: action to detect the drag continue.
    ///             - DragEnd: action to detect the end drag.
    ///             - ValueChange: action to indicate the new angle.
    /// </summary>
    public class TimeWheelHandle : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public delegate void TimeWheelHandleEvent(TimeWheelHandle source, float angle);

        #region local variables
        private float angle;
        private Canvas canvas;
        #endregion

        #region communication        
        public event TimeWheelHandleEvent DragStart;
        public event TimeWheelHandleEvent Drag;
        public event TimeWheelHandleEvent DragEnd;
        public event TimeWheelHandleEvent ValueChange;
        #endregion

        #region properties
        /// <summary>
        /// Gets or sets Angle between 0 and 360 degrees.
        /// </summary>
        public float Angle
        {
            // The stored angle is the Z rotation, which is negative for clockwise. The getter maps
            // it to clockwise degrees: -90 gives 90, and 90 gives 270.
            get { return angle <= 0 ? -angle : 360 - angle; }
            set {
                // This inverts the getter. For example, 90 is stored as -90 and 270 is stored as
                // 90, which keeps the rotation within -180..180.
                if(value < 180)
                { SetAngle(-value); }
                else
                { SetAngle(360 - value); }
            }
        }

        #endregion

        #region main
        /// <summary>
        /// Unity start event.
        /// Gets current angle and search to Canvas using FindObjectOfType.
        /// </summary>
        public void Start()
        {
            // Sets the angle from the handle's rotation as placed in the scene.
            SetAngle(transform.eulerAngles.z);
            canvas = FindObjectOfType<Canvas>();            
        }
        #endregion

        #region rule unity interface
        /// <summary>
        /// Get the angle of the current dragging direction.
        /// </summary>
        /// <param name="eventData">Current event data</param>
        public void OnBeginDrag(PointerEventData eventData)
        {            
            if (DragStart != null) { DragStart(this, angle); }
            // Applies the pointer position at once, so pressing on the ring moves the handle
            // before any motion.
            OnDrag(eventData);
        }

        /// <summary>
        /// Get the angle of the current dragging direction.
        /// </summary>
        /// <param name="eventData">Current event data</param>
        public void OnDrag(PointerEventData eventData)
        {
            Camera camera = Camera.main;
            // A world-space canvas is rendered by its own camera, so screen points must be
            // unprojected with that camera.
            if (canvas && canvas.renderMode == RenderMode.WorldSpace)
            {
                camera = canvas.worldCamera;
            }
            Vector3 worldSpacePosition = camera.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y));
            Vector3 center = transform.position;            
            // Vector2.Angle is unsigned (0..180), so the side must come from the cross product.
            float angle = Vector2.Angle(Vector2.up, worldSpacePosition - center);
            Vector3 cross = Vector3.Cross(Vector3.up, worldSpacePosition - center);
            // Cross(up, d).z equals -d.x. A pointer to the right gives a negative Z rotation,
            // which Angle reports as clockwise, for example 90.
            angle *= Mathf.Sign(cross.z);            
            SetAngle(angle);
            if (Drag != null) { Drag(this, Angle); }
        }

        /// <summary>
        /// Detects the end of drag.
        /// </summary>
        /// <param name="eventData">Data of the event.</param>
        public void OnEndDrag(PointerEventData eventData)
        {
            if (DragEnd != null) { DragEnd(this, Angle); }
        }
        #endregion

        #region private methods
        private void SetAngle(float angle)
        {
            transform.eulerAngles = new Vector3(0, 0, angle);
            // ValueChange fires only when the raw angle differs, so repeated equal drags raise no
            // change.
            if (this.angle != angle && ValueChange != null)
            {
                ValueChange(this, Angle);
            }
            this.angle = angle;
        }
        #endregion

        #region pointer events

        /// <summary>
        /// Pointer Down, calls to OnBeginDrag.
        /// </summary>
        /// <param name="eventData">data of the event.</param>
        public void OnPointerDown(PointerEventData eventData)
        {
            // Pressing and releasing act as a drag start and end, so a plain tap also sets the
            // angle.
            OnBeginDrag(eventData);
        }

        /// <summary>
        ///pointer up calls to OnEndDrag.
        /// </summary>
        /// <param name="eventData">data of the event.</param>
        public void OnPointerUp(PointerEventData eventData)
        {
            OnEndDrag(eventData);
        }
        #endregion
    }
}
