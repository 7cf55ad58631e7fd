/*
 * Enlarges an object by moveScaleFactor while its Movable is moving and returns it to its native
 * scale afterwards. Awake reads the native scale from localScale.x and Start subscribes to the
 * Movable's MoveBegin and MoveEnd events. Scales are written uniformly on all three axes. When the
 * object is active in the hierarchy the change is animated by a coroutine from
 * AnimationUtils.Scale. When it is inactive, the scale is set directly, since Unity cannot start
 * coroutines on inactive objects. With native 1 and factor 1.5, a drag grows the object to 1.5 and
 * shrinks it back to 1. Movable raises MoveBegin only on drag start, and raises MoveEnd at drag
 * end or on arrival of a targetting move with events, so plain SetTarget moves do not change the
 * scale.
 */
using UnityEngine;

using VALROVIA.Core.Math;
using TalreLin.School.Utilities;
using TalreLin.School.Stickers.Views.Movable;

namespace TalreLin.School.Stickers.Views.Movable
{
    [RequireComponent(typeof(Movable))]
    public class MovableScaler : MonoBehaviour
    {
        [Header("Parameters")]
        [SerializeField] private float moveScaleFactor = 1.5f;
        [SerializeField] private float moveBeginScaleDuration = 0.2f;
        [SerializeField] private float moveEndScaleDuration = 0.2f;
        [SerializeField] private Ease moveBeginScaleEase = Ease.BackOut;
        [SerializeField] private Ease moveEndScaleEase = Ease.BackIn;
        [SerializeField] private float moveScaleSpeed = 10;

        [Header("Dependencies")]
        [SerializeField] private Movable movable;

        private float nativeScale;
        private float targetScale;
        private float moveScale;
        private float moveScaleOrigin;
        private bool moving;
        private bool movingOld;

        private float elapsed;

        public Movable Movable 
        { 
            get { return movable; }
        }
        private bool MoveBegin
        {
            get { return moving && !movingOld; }
        }
        private bool MoveEnd
        {
            get { return !moving && movingOld; }
        }

        void Awake()
        {
            this.nativeScale = transform.localScale.x;
        }

        void Start()
        {
            movable.MoveBegin += OnBeginMove;
            movable.MoveEnd += OnEndMove;
        }

        /// <summary>
        /// The equality check skips any work when the scale is already native.
        /// </summary>
        public void SetNativeScale(float scale, bool animate = true)
        {
            if (scale != nativeScale)
            {
                SetOriginalScaleInternal(scale, animate);
            }
        }

        /// <summary>
        /// With animate false, only the stored value changes and the transform keeps its current
        /// scale until the next move event. Both animated branches use the begin duration and ease,
        /// heading to the enlarged or the native size depending on whether a move is under way.
        /// </summary>
        public void SetOriginalScaleInternal(float scale, bool animate)
        {
            this.nativeScale = scale;
            if (animate)
            {
                if (moving)
                {
                    if (gameObject.activeInHierarchy)
                    {
                        ScaleAnimation(transform.localScale.x, nativeScale * moveScaleFactor, moveBeginScaleDuration, moveBeginScaleEase);
                    }
                    else
                    {
                        transform.localScale = new Vector3(nativeScale * moveScaleFactor, nativeScale * moveScaleFactor, nativeScale * moveScaleFactor);
                    }
                }
                else
                {
                    if (gameObject.activeInHierarchy)
                    {
                        ScaleAnimation(transform.localScale.x, nativeScale, moveBeginScaleDuration, moveBeginScaleEase);
                    }
                    else
                    {
                        transform.localScale = new Vector3(nativeScale, nativeScale, nativeScale);
                    }
                }
            }
        }

        public float GetOriginalScale()
        {
            return nativeScale;
        }

        private void OnBeginMove(Movable m, Vector3 p)
        {
            moving = true;
            if(gameObject.activeInHierarchy)
            {
                GrowAnimation();
            }
            else
            {
                // An inactive object jumps straight to the enlarged size, for example 0.8 × 1.5 =
                // 1.2.
                transform.localScale = new Vector3(nativeScale * moveScaleFactor, nativeScale * moveScaleFactor, nativeScale * moveScaleFactor);
            }
        }

        private void OnEndMove(Movable m, Vector3 p)
        {
            moving = false;
            if(gameObject.activeInHierarchy)
            {
                ShrinkAnimation();
            }
            else
            {
                transform.localScale = new Vector3(nativeScale, nativeScale, nativeScale);
            }
        }

        private void GrowAnimation()
        {
            ScaleAnimation(transform.localScale.x, nativeScale * moveScaleFactor, moveBeginScaleDuration, moveBeginScaleEase);
        }

        private void ShrinkAnimation()
        {
            ScaleAnimation(transform.localScale.x, nativeScale, moveEndScaleDuration, moveEndScaleEase);
        }

        private void ScaleAnimation(float origin, float target, float duration, Ease ease)
        {
            // Stopping earlier coroutines first keeps a grow and a shrink from running at once.
            // The new animation starts from the current x scale, so an interrupted animation
            // continues smoothly.
            StopAllCoroutines();
            StartCoroutine(AnimationUtils.Scale(transform, origin, target, duration, ease, ease, ease));
        }
    }
}
