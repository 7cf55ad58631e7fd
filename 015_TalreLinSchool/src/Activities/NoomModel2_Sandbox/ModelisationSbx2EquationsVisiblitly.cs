/*
 * Button that toggles equation labels through ModelisationSbx2 and tints itself to match. Its
 * colour at Awake is kept as the "shown" colour; because ShowEquation starts false, the button
 * shows disabledColor immediately.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Activities.NoomModel2_Sandbox
{
    public class ModelisationSbx2EquationsVisiblitly : MonoBehaviour
    {
        [SerializeField] Button toggleButton;
        [SerializeField] ModelisationSbx2 modelisationSbx2;

        Color enabledColor;

        [SerializeField] Color disabledColor;

        private void Awake()
        {
            enabledColor = toggleButton.image.color;
            toggleButton.onClick.AddListener(OnToggleButtonClicked);
            UpdateButtonColor();
        }

        void OnToggleButtonClicked()
        {
            // Reads the state back from the controller instead of keeping its own copy, so the two
            // cannot disagree.
            modelisationSbx2.ToggleEquationsVisiblity(!modelisationSbx2.ShowEquation);
            UpdateButtonColor();
        }

        void UpdateButtonColor()
        {
            toggleButton.image.color = modelisationSbx2.ShowEquation ? enabledColor : disabledColor;
        }

        void OnDestroy()
        {
            toggleButton.onClick.RemoveListener(OnToggleButtonClicked);
        }
    }
}
