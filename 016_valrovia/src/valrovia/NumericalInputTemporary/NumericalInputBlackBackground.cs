/*
 * Dims the screen behind the numerical input with a black overlay and reports clicks on it. Show
 * fades the alpha between 0 and 0.4 and turns raycast blocking on only while the overlay is shown.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace VALROVIA.NumericalInputTemporary
{
    [RequireComponent(typeof(Image))]
    public class NumericalInputBlackBackground : MonoBehaviour, IPointerClickHandler
    {
        public event Action onClick;

        private bool isShown = false;
        private Image image;

        private void Awake()
        {
            this.image = GetComponent<Image>();
            // Starts invisible and click-through until Show(true).
            this.image.color = Color.clear;
            this.image.raycastTarget = false;
        }

        public void Show(bool show)
        {
            // Repeated calls with the same state do nothing.
            if(this.isShown == show) return;
            
            isShown = show;

            Color color = Color.black;
            color.a = show ? 0.4f : 0f;
            // Stops any running fade so two fades don't run against each other.
            image.DOKill();
            image.DOColor(color, 0.3f);
            image.raycastTarget = show;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            onClick?.Invoke();
        }
    }
}
