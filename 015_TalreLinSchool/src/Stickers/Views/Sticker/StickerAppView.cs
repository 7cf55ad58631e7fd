/*
 * Implements a sticker that opens when tapped: it enlarges itself, can move to the world origin,
 * and shows a launch button. Launching opens it first if needed, then grows it to ten times scale
 * over launchDuration. The Inspector fields open and launch are compared each frame with openOld
 * and launchOld, so an edit made from outside SetOpen or SetLaunch is applied: open without
 * animation, launch by starting the launch animation. SetOpen with animation runs OpenAnimation or
 * CloseAnimation only on a real state change, and it brings the element and its parent to the
 * front first. Starting to drag an open sticker closes it where it is.
 */
using TalreLin.School.Stickers.Views.Desktop;
using TalreLin.School.Stickers.Views.Movable;
using TalreLin.School.Utilities;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Stickers.Views.Sticker {
    public class StickerAppView : StickerView {

        [Header("Dependencies")]
        [SerializeField] private Button launchButton;

        [Header("Parameters")]
        [SerializeField] private float animationScale = 1.7f;
        [SerializeField] private bool openAtCenter = true;
        [SerializeField] private float openDuration = 0.7f;
        [SerializeField] private float launchDuration = 5.0f;

        /// <summary>
        /// These are serialized so they can be toggled in the Inspector, and Update picks up any
        /// change to them.
        /// </summary>
        [SerializeField] private bool open;
        [SerializeField] private bool launch;

        /// <summary>
        /// These hold the values last applied by SetOpen and SetLaunch, which update them on every
        /// call.
        /// </summary>
        private bool openOld;
        private bool launchOld;

        /// <summary>
        /// Launch is raised only by a launch button click, not by SetLaunch, so a subscriber
        /// decides whether to call SetLaunch.
        /// </summary>
        public System.Action<StickerAppView> Launch;
        public System.Action<StickerAppView> Open;
        public System.Action<StickerAppView> Close;

        /// <summary>
        /// The original MovableScaler scale is saved by OpenAnimation and restored by
        /// CloseAnimation. resetPosition is true only while opening has moved the sticker to the
        /// centre.
        /// </summary>
        private float scaleTemp;
        private Vector3 posTemp;
        private bool resetPosition = false;

        public override void Start() {
            base.Start();
            element.onMoveBegin += OnMoveBegin;
            launchButton.onClick.AddListener(OnClick);
            // Applies the serialized open state without animation, so the launch button is shown
            // or hidden from the first frame.
            SetOpen(open, false);
        }

        public void Update() {
            UpdateOpen();
            UpdateLaunch();
        }

        private void UpdateOpen() {
            if(open != openOld) {
                SetOpen(open, false);
            }
        }

        private void UpdateLaunch() {
            if(launch != launchOld) {
                SetLaunch(launch);
            }
        }

        public void SetOpen(bool open, bool animate = true) {
            this.open = open;
            if(animate) {
                // Cancels any running open, close or launch coroutine so two scale animations
                // never run at once.
                StopAllCoroutines();
                if(open) {
                    // Opening an already open sticker only records the flags and starts nothing.
                    if(!openOld) {
                        if(element.Parent) {
                            // Making the element, and a nested parent, the last sibling draws it
                            // above its neighbours during the animation.
                            element.transform.SetAsLastSibling();
                            if(element.Parent.Parent != null) {
                                element.Parent.transform.SetAsLastSibling();
                            }
                        }
                        StartCoroutine(OpenAnimation());
                    }
                } else {
                    if(openOld) {
                        if(element.Parent) {
                            element.transform.SetAsLastSibling();
                            if(element.Parent.Parent != null) {
                                element.Parent.transform.SetAsLastSibling();
                            }
                        }
                        StartCoroutine(CloseAnimation());
                    }
                }
            } else {
                // The path without animation shows or hides the button and resets both the
                // transform and native scale to 1, whatever the open state.
                launchButton.gameObject.SetActive(open);
                transform.localScale = Vector3.one;
                element.GetComponent<MovableScaler>().SetNativeScale(1f, false);

            }
            openOld = open;
        }

        public void SetLaunch(bool launch) {
            this.launch = launch;
            // SetLaunch(false) only records the flag. It does not stop a launch that is already
            // running.
            if(launch) {
                StopAllCoroutines();
                StartCoroutine(LaunchAnimation());
            }
            launchOld = launch;
        }

        public bool GetOpen() {
            return open;
        }

        private void OnMoveBegin(Element e, Vector3 p) {
            if(open) {
                // Clearing resetPosition keeps the closing sticker where the user drags it,
                // instead of returning it to its origin.
                resetPosition = false;
                SetOpen(false);
            }
        }

        protected override void OnTap(Element e) {
            if(interactable) SetOpen(!open);
            base.OnTap(e);
        }

        private void OnClick() {
            if(Launch != null) Launch.Invoke(this);
        }

        private IEnumerator OpenAnimation() {
            if(Open != null) Open.Invoke(this);

            MovableScaler ms = this.GetComponent<MovableScaler>();
            scaleTemp = ms.GetOriginalScale();
            ms.SetNativeScale(animationScale);

            // Unless the Movable always returns to its first origin, the current position becomes
            // the origin that CloseAnimation goes back to.
            if(!element.Movable.dragResetToFirstOrigin) element.Movable.SetOrigin(transform.position);

            Coroutine col = null;
            if(openAtCenter) {
                posTemp = transform.position;
                resetPosition = true;
                element.Movable.SetTarget(Vector3.zero, false, 0.6f);
            }
            launchButton.gameObject.SetActive(true);
            // This call is not awaited. The button grows from 0.2 to 1 over openDuration × 1.2,
            // which is 0.84 s with the default 0.7.
            StartCoroutine(AnimationUtils.Scale(launchButton.transform, 0.2f, 1f, openDuration * 1.2f, 
                                                VALROVIA.Core.Math.Ease.QuadInOut, VALROVIA.Core.Math.Ease.QuadInOut));
            // col is null here, so this waits one frame before the button is made interactable.
            yield return col;
            launchButton.interactable = true;
        }

        private IEnumerator CloseAnimation() {
            if(Close != null) Close.Invoke(this);

            if(resetPosition) element.Movable.ResetToOrigin(false, 0.6f);

            MovableScaler ms = this.GetComponent<MovableScaler>();
            ms.SetNativeScale(scaleTemp);

            // The button shrinks from 1 to 0 over half of openDuration, 0.35 s by default, and is
            // hidden only after that.
            yield return StartCoroutine(AnimationUtils.Scale(launchButton.transform, 1f, 0f, openDuration * 0.5f,
                                                             VALROVIA.Core.Math.Ease.QuadInOut, VALROVIA.Core.Math.Ease.QuadInOut));
            launchButton.gameObject.SetActive(false);
        }

        private IEnumerator LaunchAnimation() {
            if(!open) {
                // A closed sticker is marked open without animation, and the full open animation
                // is then awaited before launching.
                SetOpen(true, false);
                yield return StartCoroutine(OpenAnimation());
            }
            // Disabling the scaler stops it from overriding the growth. The added Canvas sorts the
            // sticker on the "UI" layer at order 1, above the other stickers.
            GetComponent<MovableScaler>().enabled = false;
            Canvas c = this.gameObject.AddComponent<Canvas>();
            c.overrideSorting = true;
            c.sortingLayerName = "UI";
            c.sortingOrder = 1;
            StartCoroutine(AnimationUtils.Scale(launchButton.transform, 1f, 0f, openDuration * 0.5f,
                                                             VALROVIA.Core.Math.Ease.QuadInOut, VALROVIA.Core.Math.Ease.QuadInOut));
            // Grows from the current x scale to 10 over launchDuration, 5 s by default.
            yield return StartCoroutine(AnimationUtils.Scale(transform, transform.localScale.x, 10f, launchDuration,
                                                             VALROVIA.Core.Math.Ease.QuadInOut, VALROVIA.Core.Math.Ease.QuadInOut));
        }
    }
}
