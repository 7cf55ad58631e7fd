/*
 * Animates a cartoon eye that follows the pointer and blinks at random intervals. While
 * MultiTouchMgr reports any touch state, the iris offset points from the object toward the first
 * touch, or toward the mouse when there are no touches. Otherwise the offset eases back to zero.
 * Each frame the iris image and the open-eye image chase their targets with SmoothStep. A timer
 * swaps between the open images and the closed image, and eyeOpenOld remembers the previous
 * frame's state so EyeJustOpened and EyeJustClosed are true for exactly one frame.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using TalreLin.School.Stickers.Views.Movable;

namespace TalreLin.School.Stickers.Views.Entities
{
    public class Worm : MonoBehaviour
    {
        /// <summary>
        /// Offset from the object's own position, already scaled by irisRadius, that the iris and
        /// eyelid targets are built from.
        /// </summary>
        [SerializeField] private Vector3 irisDirection = Vector3.zero;

        [Header("Dependencies")]
        [SerializeField] private Image eyeOpenedImage;
        [SerializeField] private Image eyeClosedImage;
        [SerializeField] private Image eyeIrisImage;
        [SerializeField] private Movable.Movable iris;

        [Header("Parameters")]
        [SerializeField] private float irisRadius;
        [SerializeField] private float irisSpeed;
        [SerializeField] private float openRadius;
        [SerializeField] private float eyeOpenDuration = 1;
        [SerializeField] private float eyeOpenDurationVariance = 0.5f;
        [SerializeField] private float eyeCloseDuration = 0.2f;
        [SerializeField] private float eyeCloseDurationVariance = 0.5f;
        /// <summary>
        /// Fraction of the iris offset that the open-eye image follows, so the eye shifts less than
        /// the iris does.
        /// </summary>
        [SerializeField] private float eyeOpenDirectionRatio = 0.25f;

        [Inject]
        private MultiTouchMgr touchMgr;

        /// <summary>
        /// eyeOpen starts true and eyeOpenOld starts false, and duration starts at zero. On the
        /// first frame elapsed passes zero and flips eyeOpen to false, which matches eyeOpenOld, so
        /// no transition fires. On the second frame it flips back to true and EyeJustOpened sets
        /// the first real duration.
        /// </summary>
        private bool eyeOpen = true;
        private bool eyeOpenOld;
        private float elapsed;
        private float duration;

        void Update()
        {
            if(touchMgr.CurrentState != MultiTouchMgr.TouchState.None)
            {
                Vector3 position = Input.touchCount > 0 ? new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y) : Input.mousePosition;
                // The pointer depth is replaced by the object's z so the direction stays in the
                // object's plane and ignores camera depth.
                position = Camera.main.ScreenToWorldPoint(position);
                position.z = transform.position.z;
                irisDirection = position - transform.position;
                irisDirection.Normalize();
                // Normalizing and then scaling puts the iris on a circle of radius irisRadius,
                // however far away the pointer is.
                irisDirection = irisDirection * irisRadius;
            }
            else
            {
                // The 0.01 threshold stops easing once the offset is practically zero.
                if (Vector3.Distance(irisDirection, Vector3.zero) > 0.01f)
                {
                    // SmoothStep clamps its t to 0..1, and from is the current value, so this
                    // moves a share of the remaining gap each frame. With irisSpeed 10 at 60 fps,
                    // t is about 0.167 and the curve weight 3t²−2t³ is about 0.074, so roughly 7%
                    // of the gap closes per frame.
                    irisDirection.x = Mathf.SmoothStep(irisDirection.x, 0, irisSpeed * Time.deltaTime);
                    irisDirection.y = Mathf.SmoothStep(irisDirection.y, 0, irisSpeed * Time.deltaTime);
                }
            }

            Vector3 currentPosition = eyeIrisImage.transform.position;
            Vector3 targetPosition = transform.position + irisDirection;
            if (Vector3.Distance(currentPosition, targetPosition) > 0.01f)
            {
                // The iris image eases toward the offset target on x and y only and keeps its own
                // z.
                currentPosition.x = Mathf.SmoothStep(currentPosition.x, targetPosition.x, irisSpeed * Time.deltaTime);
                currentPosition.y = Mathf.SmoothStep(currentPosition.y, targetPosition.y, irisSpeed * Time.deltaTime);

                eyeIrisImage.transform.position = currentPosition;
            }

            // With irisRadius 0.4 and the default ratio 0.25, the open-eye image shifts 0.1 toward
            // the pointer while the iris shifts 0.4.
            Vector3 openDirection = irisDirection * eyeOpenDirectionRatio;
            currentPosition = eyeOpenedImage.transform.position;
            targetPosition = transform.position + openDirection;
            if (Vector3.Distance(currentPosition, targetPosition) > 0.01f)
            {
                currentPosition.x = Mathf.SmoothStep(currentPosition.x, targetPosition.x, irisSpeed * Time.deltaTime);
                currentPosition.y = Mathf.SmoothStep(currentPosition.y, targetPosition.y, irisSpeed * Time.deltaTime);

                eyeOpenedImage.transform.position = currentPosition;
            }

            elapsed += Time.deltaTime;
            // If a random duration comes out negative, for example 0.2 plus a roll of −0.5 on the
            // close timing, the next frame flips the state at once.
            if(elapsed > duration)
            {
                eyeOpen = !eyeOpen;
            }

            // Each transition restarts the timer and draws a new duration in base ± variance. Open
            // shows the eye and iris and hides the closed image, and close does the reverse.
            if (EyeJustOpened)
            {
                elapsed = 0;
                duration = eyeOpenDuration + Random.Range(-eyeOpenDurationVariance, eyeOpenDurationVariance);
                eyeOpenedImage.enabled = true;
                eyeIrisImage.enabled = true;
                eyeClosedImage.enabled = false;
            }

            if (EyeJustClosed)
            {
                elapsed = 0;
                duration = eyeCloseDuration + Random.Range(-eyeCloseDurationVariance, eyeCloseDurationVariance);
                eyeOpenedImage.enabled = false;
                eyeIrisImage.enabled = false;
                eyeClosedImage.enabled = true;
            }

            // Must run last, so the EyeJust properties compare this frame's state against the
            // previous frame's.
            eyeOpenOld = eyeOpen;
        }

        public bool EyeJustOpened
        {
            get { return eyeOpen && !eyeOpenOld; }
        }

        public bool EyeJustClosed
        {
            get { return !eyeOpen && eyeOpenOld; }
        }
    }
}
