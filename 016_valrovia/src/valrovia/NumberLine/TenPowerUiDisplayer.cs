/*
 * Shows 10 to the controller's current ten power in a UI Text. It draws the value once in Awake
 * and again whenever the controller reports changed parameters, until OnDestroy unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace VALROVIA.NumberLine
{
    public class TenPowerUiDisplayer : MonoBehaviour
    {
        [Inject] private INumberLineController numberLineController = default;
        [SerializeField] private Text text = default;
        private int tenPower;

        private void Awake()
        {
            numberLineController.OnParametersChanged += UpdateTenPower;

            tenPower = numberLineController.GradutationTenPower;
            RefreshTenPowerUI(tenPower);
        }

        private void UpdateTenPower(INumberLineParametersGetters _lineParameters)
        {
            // The cached power skips redraws when only other parameters, such as zoom or origin,
            // change.
            if (_lineParameters.GradutationTenPower != tenPower)
            {
                tenPower = _lineParameters.GradutationTenPower;
                RefreshTenPowerUI(tenPower);
            }
        }

        private void RefreshTenPowerUI(int _tenPower)
        {
            // Mathf.Pow works in float, so -2 shows as 0.01 and 3 as 1000.
            text.text = Mathf.Pow(10, _tenPower).ToString();
        }

        private void OnDestroy()
        {
            if (numberLineController != null)
            {
                numberLineController.OnParametersChanged -= UpdateTenPower;;
            }
        }
    }
}
