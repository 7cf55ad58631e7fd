/*
 * Eases toward the target with Vector3.SmoothDamp each frame: a SetupTarget call arms the move,
 * Update advances it, and once within 0.01 units the object snaps onto the target, stops and
 * invokes the callback. Calling SetupTarget mid-move keeps the current velocity, so the new ease
 * continues from the present speed.
 */
using System;
using UnityEngine;

namespace VALROVIA.MultWario.Tools
{
    /// <summary>
    /// Eases this object towards a target (a Transform, followed while it moves, or a fixed point) and tells
    /// onMoveFinishedAction once on arrival.
    /// </summary>
    public class SmoothMoveToTarget : MonoBehaviour
    {
        [SerializeField] protected float smoothTime = 0.3f;
        public Action onMoveFinishedAction;

        Transform targetTransform;
        Vector2 targetPoint;
        bool moving;
        /// <summary>
        /// SmoothDamp carries this speed between frames through ref; it is zeroed on arrival so the
        /// next move starts from rest.
        /// </summary>
        Vector3 velocity;

        public void SetupTarget(Transform _target)
        {
            targetTransform = _target;
            moving = true;
        }

        public void SetupTarget(Vector2 _target)
        {
            // Clearing the Transform makes Update use targetPoint, since it prefers a non-null
            // Transform.
            targetTransform = null;
            targetPoint = _target;
            moving = true;
        }

        protected virtual void Update()
        {
            if (!moving)
                return;

            Vector3 target = targetTransform != null ? targetTransform.position : (Vector3)targetPoint;
            // The z of this object is kept, so only x and y decide distance and arrival; a Vector2
            // target would otherwise pull z to 0.
            target.z = transform.position.z;
            transform.position = Vector3.SmoothDamp(transform.position, target, ref velocity, smoothTime);
            // A squared distance under 0.0001 means closer than 0.01 units.
            if ((transform.position - target).sqrMagnitude < 0.0001f)
            {
                transform.position = target;
                // moving is cleared before the callback, so a callback that calls SetupTarget
                // starts a move that is not cancelled here.
                moving = false;
                velocity = Vector3.zero;
                onMoveFinishedAction?.Invoke();
            }
        }
    }
}
