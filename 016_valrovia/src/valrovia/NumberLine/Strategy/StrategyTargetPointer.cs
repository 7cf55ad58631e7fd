/*
 * Drives the target pointer's visibility with DOTween scale animations. It starts hidden and not
 * interactable, and raises onSelected when a drag begins. Show scales the whole pointer,
 * SetInteractable shows or hides the drag handle and hides the end-point image, and SetAsEndPoint
 * brings that image back. Hiding also clears CurrentPoint and turns interaction off.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace VALROVIA.NumberLine.Strategy
{
    public class StrategyTargetPointer : DraggableButton
    {
        [SerializeField] private Transform dragPointer = null;
        [SerializeField] private Image endPointImage = null;

        private bool isShown = false;

        public NumberLinePoint CurrentPoint { get; private set; }

        public event Action<StrategyTargetPointer> onSelected;

        void Start()
        {
            // Everything starts at zero scale so that the first Show or SetInteractable animates
            // it in.
            this.transform.localScale = Vector3.zero;
             dragPointer.localScale = Vector3.zero;
            endPointImage.transform.localScale = Vector3.zero;

            Interactable = false;

            // Unsubscribed in OnDestroy, so the handler lives only as long as this component.
            this.onDragBegin += OnSelected;
        }

        void OnDestroy()
        {
            this.onDragBegin -= OnSelected;
        }

        void OnSelected(PointerEventData eventData)
        {
            // Passes this pointer to whoever listens on onSelected.
            onSelected(this);
        }

        /// <summary>
        /// Repeated calls with the same state are ignored, and the duration is picked at random
        /// between 0.2 and 0.3 seconds.
        /// </summary>
        public void Show(bool show)
        {
            if(isShown == show)
                return;

            isShown = show;

            this.transform.DOScale(isShown ? Vector3.one : Vector3.zero, UnityEngine.Random.Range(0.2f, 0.3f));

            if(!isShown)
            {
                CurrentPoint = null;
                // Safe from recursion here: SetInteractable(false) never calls Show.
                SetInteractable(false);
            }
        }

        /// <summary>
        /// Enabling also shows a hidden pointer and shrinks the end-point image; either way, the
        /// drag handle bounces to full or zero scale.
        /// </summary>
        public void SetInteractable(bool b)
        {
            if(this.Interactable == b)
                return;

            this.Interactable = b;


            if(this.Interactable)
            {
                if(!isShown)
                    Show(true);           
                this.endPointImage.transform.DOScale(Vector3.zero, 0.2f);
            }

            dragPointer.DOScale(Interactable ? Vector3.one : Vector3.zero, UnityEngine.Random.Range(0.2f, 0.3f))
                        .SetEase(Ease.OutBounce);
        }

        public void SetCurrentPoint(NumberLinePoint point)
        {
            CurrentPoint = point;
        }

        /// <summary>
        /// Grows the end-point image; a later SetInteractable(true) shrinks it again.
        /// </summary>
        public void SetAsEndPoint()
        {
            this.endPointImage.transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack);
        }
    }
}
