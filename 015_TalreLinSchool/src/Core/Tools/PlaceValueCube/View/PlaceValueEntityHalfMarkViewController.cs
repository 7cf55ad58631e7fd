/*
 * Toggles a half-mark float property on a shared cube material from a button, reading the starting
 * state from the material in Awake. The material asset itself is modified, so every renderer using
 * it changes together.
 */
using TalreLin.School.Core.Tools.PlaceValueCube.Controllers;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Core.Tools.PlaceValueCube.View
{
    public class PlaceValueEntityHalfMarkViewController : MonoBehaviour {
        [SerializeField]
        private Button button;
        [SerializeField]
        private Material cubeMaterial;
        
        private int halfMarkEnabledId = Shader.PropertyToID("_HalfMarkEnabled");
        private bool halfMarkEnabled;
        
        private void Awake() {
            // Values of 0.5 and above count as enabled, which matches the 1 and 0 values written
            // on click.
            halfMarkEnabled = cubeMaterial.GetFloat(halfMarkEnabledId) >= 0.5f;
            
            button.onClick.AddListener(OnButtonClicked);
            // Calls SetVisible(true) again on the button's View when that View already reports
            // itself visible.
            if (button.GetComponent<valrovia.ViewSystem.View>().Visible) {
                button.GetComponent<valrovia.ViewSystem.View>().SetVisible(true);
            }
        }

        private void OnDestroy() {
            button.onClick.RemoveListener(OnButtonClicked);
        }

        private void OnButtonClicked() {   
            halfMarkEnabled = !halfMarkEnabled;
            // Writes 1 or 0, so a later Awake reads the same state back through the 0.5 threshold.
            cubeMaterial.SetFloat(halfMarkEnabledId, halfMarkEnabled ? 1.0f : 0.0f);
        }
    }
}
