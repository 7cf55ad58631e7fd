/*
 * A button that hides a target view when clicked and, while its object is active, starts a
 * visibility animation coroutine each time that view is shown or hidden. The activeButton flag
 * drives both the object's active state, set in Awake and through Active, and whether the
 * animation body runs. The handler is attached in Awake and removed in OnDestroy, so targetView
 * must be assigned before Awake runs.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using valrovia.ViewSystem;

namespace TalreLin.NumericalInput.CloseButton
{
    [RequireComponent(typeof(Image))]
    public class NumericalInputCloseButton : ViewHandler, IPointerClickHandler
    {
        [SerializeField]
        protected View targetView;
        [SerializeField]
        protected bool activeButton = true;

        protected virtual void Awake()
        {
            this.gameObject.SetActive(activeButton);
            
            targetView.OnVisibleChange += OnVisibleChange;
        }
        
        private void OnDestroy()
        {
            targetView.OnVisibleChange -= OnVisibleChange;
        }

        public void Active(bool active)
        {
            activeButton = active;

            this.gameObject.SetActive(active);
        }
        
        public void OnPointerClick(PointerEventData eventData)
        {
            targetView.SetVisible(false);
        }
        
        protected void OnVisibleChange(IView view)
        {
            // Coroutines cannot be started on an inactive object, so a switched-off button skips
            // the animation.
            if (this.gameObject.activeSelf)
            {
                StartCoroutine(SetVisibleAnimation(view.Visible));
            }
        }

        public override IEnumerator SetVisibleAnimation(bool visible)
        {
            targetView.OnVisibleChange -= OnVisibleChange;

            if (!activeButton) yield break;

            targetView.OnVisibleChange += OnVisibleChange;
        }
    }
}
