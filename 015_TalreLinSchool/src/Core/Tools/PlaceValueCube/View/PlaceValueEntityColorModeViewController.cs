/*
 * Each click of the assigned button flips the shared color manager between two color modes. The
 * listener is added in Start and removed in OnDestroy, so it does not outlive this component.
 */
using TalreLin.School.Core.Tools.PlaceValueCube.Controllers;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Core.Tools.PlaceValueCube.View
{
    public class PlaceValueEntityColorModeViewController : MonoBehaviour {
        [SerializeField]
        private PlaceValueEntityColorManager colorManager;
        [SerializeField]
        private Button button;

        private void Start() {
            button.onClick.AddListener(OnButtonClicked);
        }

        private void OnDestroy() {
            button.onClick.RemoveListener(OnButtonClicked);
        }

        private void OnButtonClicked() {
            // Any mode other than CubeOnly switches to CubeOnly; only CubeOnly switches to
            // HalfMarkOnly.
            colorManager.SetColorMode(colorManager.GetColorMode() == PlaceValueEntityColorMode.CubeOnly
                ? PlaceValueEntityColorMode.HalfMarkOnly
                : PlaceValueEntityColorMode.CubeOnly);
        }
    }
}
