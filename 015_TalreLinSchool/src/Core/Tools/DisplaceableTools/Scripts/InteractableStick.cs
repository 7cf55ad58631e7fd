/*
 * Animates a clickable on/off stick: the pivot tilts to +startingAngle when on and to
 * -startingAngle when off, and the stick and tip take the on or off color. A click calls Toggle,
 * which starts a coroutine that flips IsOn and the color at once and then eases the rotation,
 * while SetTo snaps straight to the final pose. OnSwitch fires from SetIsOn_Internal only when the
 * state actually changes.
 */
using System;
using System.Collections;
using TalreLin.School.Core.Tools.DisplaceableTools.Scripts;
using UnityEngine;
using VALROVIA.Core.Math;

namespace TalreLin.School.Core.Tools.DisplaceableTools.Scripts
{
    public class InteractableStick : InteractableClickableAreaEventLinker
    {
        [SerializeField] private float startingAngle = 45;
        public Color disabled = Color.black;
        public Color off = Color.red;
        public Color on = Color.green;
        /// <summary>
        /// Rotation speed in degrees per second; it sets the animation's duration.
        /// </summary>
        [SerializeField] private float speed = 1;
        [SerializeField] private GameObject stickPivot;
        [SerializeField] private Renderer stick;
        [SerializeField] private Renderer stickTip;
        private Coroutine togglingStickAnimation = null;

        public bool IsOn { get; private set; }

        private void Awake()
        {
            // Sets the initial pose before the click handler is added.
            Refresh();

            OnClick += data => Toggle();
        }

        public void SetTo(bool value)
        {
            if (SetIsOn_Internal(value))
            {
                Refresh();
            }
        }

        public event Action<bool> OnSwitch;

        private bool SetIsOn_Internal(bool value)
        {
            // XOR is true only when the value differs, so setting the current state again raises
            // no OnSwitch.
            if (value ^ IsOn)
            {
                IsOn = value;
                if (OnSwitch != null)
                {
                    OnSwitch(IsOn);
                }

                return true;
            }

            return false;
        }

        private void RefreshColor()
        {
            var color = IsOn ? on : off;
            stick.GetMat().color = color;
            stickTip.GetMat().color = color;
        }

        private void RotateToExtremity()
        {
            var angle = IsOn ? startingAngle : -startingAngle;
            Rotate(angle);
        }

        private void Rotate(float angle)
        {
            var x = Mathf.Sin(angle * Mathf.Deg2Rad);
            var y = Mathf.Cos(angle * Mathf.Deg2Rad);
            // An angle of 45 gives (-0.707, 0.707), pointing up-left, so LookRotation yields a z
            // rotation of 45 degrees; positive angles tilt counterclockwise.
            var dir = new Vector2(-x, y);
            stickPivot.transform.localRotation = Quaternion.LookRotation(Vector3.forward, dir);
        }

        private void Refresh()
        {
            StopAnimation();
            RefreshColor();
            RotateToExtremity();
        }

        #region Accessors

        public void Toggle()
        {
            // While an animation runs, IsOn already holds its target, so a second click reverses
            // from the current angle.
            Animate(!IsOn);
        }

        private void Animate(bool toOn)
        {
            if (toOn != IsOn)
            {
                StopAnimation();
                togglingStickAnimation = StartCoroutine(ToggleAnimation_Coroutine(toOn));
            }
        }

        private void StopAnimation()
        {
            if (togglingStickAnimation != null) StopCoroutine(togglingStickAnimation);
        }

        private IEnumerator ToggleAnimation_Coroutine(bool toOn)
        {
            var startAngle = stickPivot.transform.localRotation.eulerAngles.z;
            var endAngle = toOn ? startingAngle : -startingAngle;

            // eulerAngles.z lies in [0, 360), so 315 is read as -45; moving from there to 45 at
            // speed 1 takes 90 seconds.
            var duration = Mathf.Abs(
                               endAngle -
                               (startAngle > 180 ? startAngle - 360 : startAngle)
                           ) / speed;

            SetIsOn_Internal(toOn);
            RefreshColor();

            float startTime = Time.time;
            while (Time.time - startTime < duration)
            {
                // BackOut overshoots past the end angle before settling; LerpAngle takes the
                // shorter way round.
                var t = Interpolation.GetEasingFromEnum(Ease.BackOut)(Time.time - startTime, 0, 1, duration);
                var angle = Mathf.LerpAngle(startAngle, endAngle, t);
                Rotate(angle);

                yield return null;
            }

            // Snaps exactly to the end angle, since the loop exits before t reaches 1.
            Rotate(endAngle);
            togglingStickAnimation = null;
        }

        #endregion
    }
}
