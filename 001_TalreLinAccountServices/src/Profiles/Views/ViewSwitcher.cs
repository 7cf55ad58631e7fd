/*
 * Flips the View on this object between visible and hidden when the button is clicked, but can
 * skip clicks made during a drag. Starting a drag sets a flag that blocks clicks, and ending the
 * drag clears it. The listener added in Start is removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using valrovia.ViewSystem;

namespace TalreLin.AccountServices.Profiles.Views
{
    /// <summary>
    /// Toggle visibility of the given view when clicking
    /// </summary>
    [RequireComponent(typeof(View))]
    public class ViewSwitcher : MonoBehaviour, IBeginDragHandler, IEndDragHandler
    {
        [SerializeField] private bool cancelOnDrag = true;
        [SerializeField] private Button button;

        private bool cancel;

        void Start()
        {
            this.button.onClick.AddListener(OnClick);
        }

        private void OnDestroy()
        {
            this.button.onClick.RemoveListener(OnClick);
        }

        private void OnClick()
        {
            // prevent from toggling view on drag
            // this currently works only on mobile
            if (cancelOnDrag && cancel)
            {
                return;
            }

            var view = GetComponent<View>();
            view.SetVisible(!view.Visible);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // Copies the setting, so when cancelOnDrag is off the flag stays false and clicks are
            // never blocked.
            this.cancel = cancelOnDrag;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            this.cancel = false;
        }
    }
}
