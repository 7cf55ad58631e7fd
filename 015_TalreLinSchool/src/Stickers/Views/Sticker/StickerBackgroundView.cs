/*
 * Implements a background-picker sticker: tapping opens it, enlarging it, optionally centring it,
 * revealing the panel that holds the apply and cancel buttons, and scaling the thumbnail to 1.2.
 * Apply sets the thumbnail sprite as the background of the parent's Root, or of the parent itself
 * when there is no Root, then raises onApply and closes if closeOnApply is set. Cancel or the
 * start of a drag closes it. SetOpen with animation brings the element and its parent to the front
 * and starts the animation only on a real change. Each animation calls StopAllCoroutines first so
 * it replaces the other.
 */
using TalreLin.School.Stickers.Views.Desktop;
using TalreLin.School.Stickers.Views.Movable;
using TalreLin.School.Utilities;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Stickers.Views.Sticker {
    public class StickerBackgroundView : StickerView {

        [Header("Dependencies")]
        [SerializeField] private Image thumbnail;
        [SerializeField] private Button applyButton;
        [SerializeField] private Button cancelButton;

        [Header("Parameters")]
        [SerializeField] private float animationScale = 1.7f;
        [SerializeField] private bool openAtCenter = true;
        [SerializeField] private bool closeOnApply = true;

        private bool open = false;
        private bool openOld = false;

        /// <summary>
        /// These events are raised by the button handlers and by the open and close animations,
        /// always with this view as the argument.
        /// </summary>
        public event StickerBackgroundViewEvent onApply;
        public event StickerBackgroundViewEvent onCancel;
        public event StickerBackgroundViewEvent onOpen;
        public event StickerBackgroundViewEvent onClose;

        public delegate void StickerBackgroundViewEvent(StickerBackgroundView stickerBackgroundView);

        private float scalerTemp;
        private Vector3 posTemp;
        /// <summary>
        /// resetPosition is set when opening moves the sticker to the centre, and cleared when a
        /// drag starts, so closing returns to the origin only in the first case.
        /// </summary>
        private bool resetPosition;

        public override void Start() {
            base.Start();
            applyButton.onClick.AddListener(OnApply);
            cancelButton.onClick.AddListener(OnCancel);
            element.onMoveBegin += OnMoveBegin;
        }

        private void OnDestroy() {
            // Detaches the button listeners added in Start.
            applyButton.onClick.RemoveListener(OnApply);
            cancelButton.onClick.RemoveListener(OnCancel);
        }

        public void Update() {
            UpdateOpen();
        }

        private void UpdateOpen() {
            if(open != openOld) {
                SetOpen(open, false);
            }
        }

        private void OnMoveBegin(Element e, Vector3 p) {
            if(open) {
                // Closing from a drag leaves the sticker where it is dropped, because
                // resetPosition is cleared first.
                resetPosition = false;
                SetOpen(false);
            }
        }

        protected override void OnTap(Element e) {
            if(interactable) SetOpen(!open);
            base.OnTap(e);
        }

        public void SetOpen(bool open, bool animate = true) {
            this.open = open;
            if(animate) {
                if(open) {
                    if(!openOld) {
                        if(element.Parent) {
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
                // The path without animation shows or hides the button panel, which is
                // applyButton's parent, and resets the thumbnail scale to 1.
                applyButton.transform.parent.gameObject.SetActive(open);
                thumbnail.transform.localScale = Vector3.one;
            }
            openOld = open;
        }

        public void SetThumbnail(Sprite sprite) {
            thumbnail.sprite = sprite;
        }

        public Sprite GetThumbnail() {
            return thumbnail.sprite;
        }

        public bool GetOpen() {
            return open;
        }

        private void OnApply() {
            // The background is set before onApply fires, so handlers already see the new image.
            // Closing comes last.
            ApplyBackground();
            if(onApply != null) onApply.Invoke(this);
            if(closeOnApply) SetOpen(false, true);
        }

        public void ApplyBackground() {
            (element.Parent.Root ? element.Parent.Root : element.Parent).SetBackgroundImage(thumbnail.sprite);
        }

        private void OnCancel() {
            // onCancel is raised even when the sticker was already closed.
            if(open) SetOpen(false);
            if(onCancel != null) onCancel.Invoke(this);
        }

        private IEnumerator OpenAnimation() {
            StopAllCoroutines();
            if(onOpen != null) onOpen.Invoke(this);

            if(!element.Movable.dragResetToFirstOrigin) {
                // Records the current position as the origin for CloseAnimation, unless the
                // Movable keeps its first origin.
                element.Movable.SetOrigin(transform.position);
            }

            applyButton.transform.parent.gameObject.SetActive(true);
            // The buttons are re-enabled here because CloseAnimation disables them.
            applyButton.interactable = true;
            cancelButton.interactable = true;

            MovableScaler ms = this.GetComponent<MovableScaler>();
            scalerTemp = ms.GetOriginalScale();
            // The original scale is kept in scalerTemp before the sticker is enlarged by
            // animationScale, 1.7 by default.
            ms.SetNativeScale(animationScale);

            if(openAtCenter) {
                posTemp = this.transform.position;
                resetPosition = true;
                element.Movable.SetTarget(Vector3.zero, false, 0.6f);
            }

            // The thumbnail grows from its current x scale to 1.2 over 2 s, and this coroutine
            // waits for it.
            yield return StartCoroutine(AnimationUtils.Scale(thumbnail.transform, thumbnail.transform.localScale.x, 1.2f, 2.0f,
                                                             VALROVIA.Core.Math.Ease.QuadInOut, VALROVIA.Core.Math.Ease.QuadInOut, VALROVIA.Core.Math.Ease.QuadInOut));
        }

        private IEnumerator CloseAnimation() {
            StopAllCoroutines();
            if(onClose != null) onClose.Invoke(this);

            applyButton.interactable = false;
            cancelButton.interactable = false;
            applyButton.transform.parent.gameObject.SetActive(false);
            MovableScaler ms = this.GetComponent<MovableScaler>();
            // The native scale becomes the parent's element scale, for example 0.8 when the parent
            // reports 0.8.
            ms.SetNativeScale(1f * element.Parent.GetElementScale());
            if(resetPosition) {
                element.Movable.ResetToOrigin(false, 0.6f);
            }
            // The thumbnail shrinks back to 1 over 2 s.
            yield return StartCoroutine(AnimationUtils.Scale(thumbnail.transform, thumbnail.transform.localScale.x, 1f, 2.0f, 
                                                             VALROVIA.Core.Math.Ease.QuadInOut, VALROVIA.Core.Math.Ease.QuadInOut, VALROVIA.Core.Math.Ease.QuadInOut));
        }
    }
}
