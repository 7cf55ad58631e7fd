/*
 * Moves an object toward a world target with per-axis SmoothStep easing, and feeds that target
 * from Unity EventSystem drags or from SetTarget, SetTargetLocal and ResetToOrigin. OnBeginDrag
 * captures the grab offset and origin, OnDrag updates targetPosition, and Update eases
 * virtualPosition toward it and writes the transform. A targetting move ends in Update once it is
 * within 0.01 of the target. The flags dragging, targetting, targettingLocal and resetting are
 * shared by every entry point. Each public call resets the flags it conflicts with. Listeners
 * subscribe to MoveBegin, Move, DragEnd and MoveEnd, which MovableScaler and MovableTracker use.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using TalreLin.School.Utilities;

namespace TalreLin.School.Stickers.Views.Movable
{
    public class Movable : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Header("Drag Parameters")]
        public bool dragEnabled = true;
        public float dragSpeed = 15;
        public bool dragStationary = false;
        /// <summary>
        /// When set, releasing a drag sends the object back to its stored origin, and
        /// dragResetToFirstOrigin keeps that origin fixed after the first drag.
        /// </summary>
        public bool dragResetToOrigin = false;
        public bool dragResetToFirstOrigin = false;
        /// <summary>
        /// When true, the grab point keeps its offset from the object. When false, the object's
        /// position is driven straight to the pointer.
        /// </summary>
        public bool dragPivotRelative = true;

        [Header("Targetting Parameters")]
        public float targettingSpeed = 15;
        /// <summary>
        /// Multiplier on targettingSpeed supplied by SetTarget. It is reset to 1 when a targetting
        /// move arrives.
        /// </summary>
        public float targettingSpeedScale = 1;
        public bool targettingEvents = true;

        [Header("Move Parameters (Drag && Targetting)")]
        [SerializeField] private bool moveAxisX = true;
        [SerializeField] private bool moveAxisY = true;
        [SerializeField] private bool moveAxisZ = false;
        public bool moveBoundsEnabled = false;
        public Bounds moveBounds;

        [Header("Debug")]
        [SerializeField] private bool drawGizmos;
        [SerializeField] private Color gizmoColor = Color.blue;

        public System.Action<Movable, Vector3> MoveBegin;
        public System.Action<Movable, Vector3> Move;
        public System.Action<Movable, Vector3> DragEnd;
        public System.Action<Movable, Vector3> MoveEnd;

        private bool dragging;
        private bool targetting;
        private bool targettingLocal;
        private bool resetting;
        private bool firstMove = true;

        private Vector3 parentOriginPosition;
        private Vector3 originPosition;
        private Vector3 beginPosition;

        private Vector3 targetPosition;
        private Vector3 targetLocalPosition;
        /// <summary>
        /// Smoothed position that eases toward targetPosition. Locked axes keep this value, and the
        /// transform copies it unless dragStationary holds it still.
        /// </summary>
        private Vector3 virtualPosition;
        /// <summary>
        /// Offset from the grab point to the object, added to every pointer position during a drag.
        /// </summary>
        private Vector3 toTransform;

        public bool Moving { 
            get { return dragging || targetting; } 
        }

        void Update()
        {
            // Targe position local: update
            if(targettingLocal || resetting)
            {
                // While dragging, the pointer owns targetPosition, so parent-relative targets are
                // only recomputed when no drag is active.
                if(!dragging)
                {
                    if (transform.parent)
                    {
                        if (targettingLocal)
                        {
                            targetPosition = transform.parent.TransformPoint(targetLocalPosition);
                        }
                        else
                        {
                            // A reset follows the parent's movement since SetOrigin. For an origin
                            // of (1,0,0) with the parent then at (0,0,0), moving the parent to
                            // (2,0,0) gives a target of (3,0,0).
                            var displacement = transform.parent.position - parentOriginPosition;
                            targetPosition = originPosition + displacement;
                        }
                    }
                }
            }

            // Dragging: smooth move and events
            if(dragging || targetting)
            {
                // Bounds

                if (moveBoundsEnabled)
                {
                    // Bounds are world-space center ± extents, so center (0,0,0) with extents
                    // (2,1,0) clamps x to −2..2. Locked axes are pinned to virtualPosition so they
                    // never drift.
                    targetPosition.x = moveAxisX ? Mathf.Clamp(targetPosition.x, moveBounds.center.x - moveBounds.extents.x, moveBounds.center.x + moveBounds.extents.x) : virtualPosition.x;
                    targetPosition.y = moveAxisY ? Mathf.Clamp(targetPosition.y, moveBounds.center.y - moveBounds.extents.y, moveBounds.center.y + moveBounds.extents.y) : virtualPosition.y;
                    targetPosition.z = moveAxisZ ? Mathf.Clamp(targetPosition.z, moveBounds.center.z - moveBounds.extents.z, moveBounds.center.z + moveBounds.extents.z) : virtualPosition.z;
                }

                // Smmotion

                var speed = (dragging ? dragSpeed : targettingSpeed * targettingSpeedScale) * Time.deltaTime;
                // speed is again SmoothStep's clamped t. With dragSpeed 15 at 60 fps, t is 0.25
                // and the curve weight is about 0.156, so each frame closes roughly 16% of the
                // gap.
                virtualPosition.x = moveAxisX ? Mathf.SmoothStep(virtualPosition.x, targetPosition.x, speed) : virtualPosition.x;
                virtualPosition.y = moveAxisY ? Mathf.SmoothStep(virtualPosition.y, targetPosition.y, speed) : virtualPosition.y;
                virtualPosition.z = moveAxisZ ? Mathf.SmoothStep(virtualPosition.z, targetPosition.z, speed) : virtualPosition.z;
                // With dragStationary the transform stays put while dragging or resetting, but
                // virtualPosition still advances. Plain targetting always moves the transform.
                transform.position = (dragging || resetting) && dragStationary ? transform.position : virtualPosition;

                if(Move != null)
                {
                    // During a drag Move always fires. During targetting it fires only when the
                    // caller asked for events.
                    if (!targetting || (targetting && targettingEvents))
                    {
                        Move(this, transform.position);
                    }
                }

                // End

                if(targetting)
                {
                    // some axis may not be updted, we must reflect that so test equality comes out as true
                    targetPosition.x = moveAxisX ? targetPosition.x : virtualPosition.x;
                    targetPosition.y = moveAxisY ? targetPosition.y : virtualPosition.y;
                    targetPosition.z = moveAxisZ ? targetPosition.z : virtualPosition.z;

                    // On arrival every motion flag is cleared and the transform snaps exactly onto
                    // the target. MoveEnd is reported only for targetting started with events on.
                    if(Vector3.Distance(virtualPosition, targetPosition) <= 0.01f)
                    {
                        targetting = false;
                        targettingLocal = false;
                        targettingSpeedScale = 1;
                        resetting = false;

                        dragging = false;

                        transform.position = dragStationary ? transform.position : targetPosition;
                        if(MoveEnd != null && targettingEvents)
                        {
                            MoveEnd(this, targetPosition);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For a perspective camera, z becomes the object's depth along the camera's forward axis,
        /// so ScreenToWorldPoint lands in the plane of the object. For an orthographic camera,
        /// depth does not change x and y.
        /// </summary>
        private Vector3 GetNormalizedPointer(PointerEventData eventData)
        {
            var position = (Vector3) eventData.position;
            if (!Camera.main.orthographic)
            {
                Camera cam = Camera.main;
                position.z = Vector3.Dot(transform.position - cam.transform.position, cam.transform.forward);
            }
            return position;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (!dragEnabled)
            {
                return;
            }
            // For an object at (5,0,0) grabbed at world (4,0,0), toTransform is (1,0,0) and
            // beginPosition becomes (5,0,0). Every later pointer point is shifted the same way, so
            // the grab point does not jump.
            beginPosition = Camera.main.ScreenToWorldPoint(GetNormalizedPointer(eventData));
            toTransform = dragPivotRelative ? transform.position - beginPosition : Vector3.zero;
	        beginPosition = beginPosition + toTransform;

            // Seeding both target and virtual position with the current position means the first
            // Update produces no jump.
            targetPosition = transform.position;
            virtualPosition = transform.position;

            // The origin is kept as it is while a reset-to-origin move is still under way, or
            // after the first drag when dragResetToFirstOrigin is set. Otherwise it becomes the
            // drag's start position.
            if (!dragResetToOrigin || (dragResetToOrigin && !targetting))
            {
                if (!dragResetToFirstOrigin || (dragResetToFirstOrigin && firstMove))
                {
                    SetOrigin(transform.position);
                }
            }

            dragging = true;
            targetting = false;
            resetting = false;
            // targetting was cleared just above, so the check below passes and MoveBegin fires on
            // every drag that is enabled. targettingEvents stays off until a later SetTarget call.
            targettingEvents = false;
            firstMove = false;

            if (MoveBegin != null)
            {
                if (!targetting || targettingEvents)
                {
                    MoveBegin(this, beginPosition);
                }
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!dragEnabled)
            {
                return;
            }
            targetPosition = Camera.main.ScreenToWorldPoint(GetNormalizedPointer(eventData)) + toTransform;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // dragging is cleared before the dragEnabled check, so turning dragging off mid-drag
            // still releases the object.
            dragging = false;
            if (!dragEnabled)
            {
                return;
            }
            if (dragResetToOrigin)
            {
                // The reset starts with events off, so its arrival does not raise MoveEnd again.
                // The origin is already in targetPosition for the two events below.
                ResetToOrigin(false, 1);
            }
            else
            {
                // With dragging and targetting both false, Update stops moving the object, so it
                // stays where it was released.
                targetPosition = transform.position;
            }
            if (DragEnd != null)
            {
                DragEnd(this, targetPosition);
            }
            if (MoveEnd != null)
            {
                MoveEnd(this, targetPosition);
            }
        }

        /// <summary>
        /// Cancels any drag or reset and restarts easing from the current transform position. By
        /// default the move raises no Move or MoveEnd events.
        /// </summary>
        public void SetTarget(Vector3 position, bool targettingEvents = false, float targettingSpeedScale = 1)
        {
            this.targetPosition = position;
            this.virtualPosition = transform.position;
            this.targetting = true;
            this.targettingLocal = false;
            this.dragging = false;
            this.resetting = false;
            this.targettingSpeedScale = targettingSpeedScale;
            this.targettingEvents = targettingEvents;
        }

        /// <summary>
        /// The local point is kept, and Update converts it to world space through the parent each
        /// frame, so the target follows the parent.
        /// </summary>
        public void SetTargetLocal(Vector3 positionLocal, bool targettingEvents = false, float targettingSpeedScale = 1)
        {
            SetTarget(transform.parent ? transform.parent.TransformPoint(positionLocal) : positionLocal, targettingEvents, targettingSpeedScale);
            // Both lines must come after SetTarget because SetTarget clears targettingLocal.
            targetLocalPosition = positionLocal;
            targettingLocal = true;
        }

        /// <summary>
        /// The parent's position is stored alongside the origin so that resets can add the parent's
        /// later displacement. Passing first as true clears firstMove, and false leaves it as it
        /// was.
        /// </summary>
        public void SetOrigin(Vector3 position, bool first = true)
        {
            this.originPosition = position;
            parentOriginPosition = transform.parent ? transform.parent.position : Vector3.zero;
            firstMove = !first && firstMove;
        }

        public Vector3 GetOrigin()
        {
            return this.originPosition;
        }

        public void ResetToOrigin(bool targettingEvents = false, float targettingSpeedScale = 1)
        {
            SetTarget(this.originPosition, targettingEvents, targettingSpeedScale);
            // Set after SetTarget, which clears it. While set, Update recomputes the target from
            // the parent's displacement, and a stationary drag keeps the transform still.
            resetting = true;
        }

        public void OnDrawGizmos()
        {
            if (drawGizmos)
            {
                // Green marks the origin, yellow the smoothed position, and red the target.
                Gizmos.color = Color.green;
                Gizmos.DrawSphere(originPosition, 0.2f);

                Gizmos.color = Color.yellow;
                Gizmos.DrawSphere(virtualPosition, 0.2f);

                Gizmos.color = Color.red;
                Gizmos.DrawSphere(targetPosition, 0.2f);

                if (moveBoundsEnabled)
                {
                    GizmoUtility.DrawBox(moveBounds.center, moveBounds.extents, gizmoColor);
                }
            }
        }
    }
}
