/*
 * Backdrop variant of the close button. It starts transparent and lets clicks through, then fades
 * to half-transparent black over 0.3 seconds when the target view shows, and back to clear when it
 * hides. It catches clicks only while the view is shown.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.NumericalInput.CloseButton
{
    [RequireComponent(typeof(Image))]
    public class NumericalInputBackgroundCloseButton : NumericalInputCloseButton
    {
        private Image image;

        protected override void Awake()
        {
            image = GetComponent<Image>();
            image.color = Color.clear;
            image.raycastTarget = false;

            base.Awake();
        }

        public override IEnumerator SetVisibleAnimation(bool visible)
        {
            targetView.OnVisibleChange -= OnVisibleChange;

            if (!activeButton) yield break;

            // Killing any running fade first keeps a quick show then hide from leaving two tweens
            // fighting over the color.
            image.DOKill();
            
            var c = Color.black;
            c.a = visible ? 0.5f : 0f;
            
            image.DOColor(c, 0.3f);

            image.raycastTarget = visible;

            targetView.OnVisibleChange += OnVisibleChange;
        }
    }
}
