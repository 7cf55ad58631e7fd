/*
 * Keeps a UI Toggle and a target view in step: toggling sets the target's visibility, and a
 * visibility change on the target updates the toggle.
 */
using UnityEngine;
using UnityEngine.UI;

namespace valrovia.ViewSystem {
    [RequireComponent(typeof(View))]
    public class ViewToggler : MonoBehaviour {
        private IView view;
        [SerializeField]
        private View target;
        [SerializeField]
        private Toggle toggle;
        private bool selfChange;

        void Start() {
            view = GetComponent<IView>();
            target.OnVisibleChange += OnVisibilityChange;
            toggle.onValueChanged.AddListener(OnToggleValueChanged);
        }

        void OnDestroy() {
            target.OnVisibleChange -= OnVisibilityChange;
            toggle.onValueChanged.RemoveListener(OnToggleValueChanged);
        }

        void OnVisibilityChange(IView view) {
            if (!selfChange) toggle.isOn = view.Visible;
        }

        void OnToggleValueChanged(bool value) {
            // The flag stops the change notification that SetVisible raises from writing the value
            // back into the toggle.
            selfChange = true;
            target.SetVisible(value);
            selfChange = false;
        }
    }
}
