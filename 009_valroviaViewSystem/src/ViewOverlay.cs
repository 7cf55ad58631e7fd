/*
 * Hides the view on this GameObject whenever the assigned overlay button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

namespace valrovia.ViewSystem {
    [RequireComponent(typeof(View))]
    public class ViewOverlay : MonoBehaviour {
        private IView view;
        [SerializeField]
        private Button overlay;

        void Start() {
            view = GetComponent<IView>();
            overlay.onClick.AddListener(OnOverlayClick);
        }

        void OnOverlayClick() { view.SetVisible(false); }

    }
}
