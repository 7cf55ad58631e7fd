/*
 * Shows one number-line point as a UI mark inside a CanvasGroup, with a value text, an outline for
 * the current point, a lock sign and a line renderer. Showing and hiding fade the group's alpha
 * with DOTween and switch input and the line along with it. Selection reorders the sibling, scales
 * the mark and swaps its fill color. Awake must run first, because every other method uses the
 * CanvasGroup it caches. OnClickSelect selects the view and then raises the base selection event.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace VALROVIA.NumberLine.HeadMarks
{
    /// <summary>
    /// Graduation view. To place on top of the graduation canvas group.
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public class HeadMarkCanvasView : HeadMarkView
    {
        [SerializeField]
        private Image lockedSign;

        [SerializeField]
        private Image numberContent;

        [SerializeField]
        private Image numberContentOutline;

        [SerializeField]
        private Text text;

        [SerializeField]
        private LineRenderer lineRenderer;

        private CanvasGroup canvasGroup = null;

        #region MonoBehaviour

        private void Awake()
        {
            canvasGroup = GetComponent<CanvasGroup>();
            // Starts hidden, with alpha 0, no input and no line, until SetVisible(true) is called.
            Reset();
            Lock(false);
        }

        #endregion

        public override void DisplayValue()
        {
            // With no point the text is emptied rather than left showing a previous value.
            text.text = point != null ? point.FullValue.ToString() : "";
        }

        #region IHeadMarkView

        public override void Reset()
        {
            canvasGroup.alpha = 0f;
            canvasGroup.interactable = canvasGroup.blocksRaycasts = false;
            lineRenderer.enabled = false;
        }

        public override void SetAsCurrentPoint(bool b)
        {
            numberContentOutline.enabled = b;
        }

        public override void SetSelected(bool selected)
        {
            if (selected)
            {
                transform.SetAsLastSibling();
            }
            else
            {
                transform.SetAsFirstSibling();
            }

            // Input is switched off while selected, so a selected mark takes no further clicks
            // until it is deselected.
            canvasGroup.interactable = canvasGroup.blocksRaycasts = !selected;
            transform.DOScale(Vector3.one * (selected ? 1.05f : 1f), 0.2f).SetEase(Ease.OutBounce);
            numberContent.color = selected ? selectedColor : defaultColor;
        }

        public override void SetPosition(Vector3 _position)
        {
            // Only x follows the given position; y and z keep the mark's own placement.
            transform.position = new Vector3(_position.x, transform.position.y, transform.position.z);
        }

        public override void SetVisible(bool _show)
        {
            if (isVisible == _show)
            {
                // Skipping an unchanged state avoids restarting the fade and raising the event a
                // second time.
                return;
            }
            
            isVisible = _show;
            
            // Kills a running fade so that a quick show-then-hide doesn't leave two tweens on the
            // alpha.
            canvasGroup.DOKill();
            canvasGroup.DOFade(_show ? 1 : 0, 0.15f);
            canvasGroup.interactable = canvasGroup.blocksRaycasts = _show;
            lineRenderer.enabled = _show;

            // Visible now equals _show, so the lock sign is refreshed only when the mark is shown.
            if (Visible)
            {
                Lock(point.isLocked);
            }
            OnVisibleStateChanged();
        }

        protected override void Lock(bool _lock)
        {
            lockedSign.enabled = _lock;
        }

        #endregion

        public void OnClickSelect()
        {
            SetSelected(true);
            OnSelected();
        }

        public override void Destroy()
        {
            SetVisible(false);
            // The 0.2 s delay outlasts the 0.15 s fade started by SetVisible(false).
            Destroy(gameObject, 0.2f);
        }
    }
}
