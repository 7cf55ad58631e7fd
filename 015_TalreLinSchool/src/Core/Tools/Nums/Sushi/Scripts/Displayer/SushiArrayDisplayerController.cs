/*
 * Redraws the current dot-array displayer whenever the sushi's value or orientation changes. It
 * switches between a multiplication displayer and a division displayer when division mode toggles.
 * Only the displayer in use is kept active, and each switch triggers a redraw with the sushi's
 * current factors.
 */
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer
{
    public class SushiArrayDisplayerController : MonoBehaviour
    {
        [SerializeField] private Sushi sushi;
        [SerializeField] private ArrayDotsDisplayerBase displayerMultiplication;
        [SerializeField] private ArrayDotsDisplayerBase displayerDivision;
        [SerializeField] private ArrayDotsDisplayerBase currentDisplayer;

        private void Start()
        {
            sushi.OnSushiValueChange += RefreshDisplayer;
            sushi.OnOrientationChange += RefreshDisplayer;
            sushi.onDivisionModeSwitch += RefreshDivisionMode;
            // The subscriptions do not fire at start, so this call picks the displayer for the
            // initial mode and draws it once.
            RefreshDivisionMode(sushi);
        }

        private void RefreshDisplayer(Sushi _sushi)
        {
            // The transform is reset before drawing so that no earlier offset or rotation stays
            // applied.
            transform.localRotation = Quaternion.identity;
            transform.localPosition = Vector3.zero;

            // When either factor is zero, nothing is computed, and the displayer keeps whatever it
            // last drew.
            if (_sushi.Multiplier != 0 && _sushi.Multiplicand != 0)
            {
                currentDisplayer.Compute(_sushi.Multiplier, _sushi.Multiplicand);
            }
        }

        private void RefreshDivisionMode(Sushi _sushi)
        {
            if (_sushi.DivisionMode)
            {
                displayerMultiplication.gameObject.SetActive(false);
                displayerDivision.gameObject.SetActive(true);
                currentDisplayer = displayerDivision;
            } else
            {
                displayerMultiplication.gameObject.SetActive(true);
                displayerDivision.gameObject.SetActive(false);
                currentDisplayer = displayerMultiplication;
            }
            
            RefreshDisplayer(_sushi);
        }

        private void OnDestroy()
        {
            if (sushi != null)
            {
                sushi.OnSushiValueChange -= RefreshDisplayer;
                sushi.OnOrientationChange -= RefreshDisplayer;
                sushi.onDivisionModeSwitch -= RefreshDivisionMode;
            }
        }
    }
}
