/*
 * Debug panel that links four UI toggles to the switches on the HackMonitor component on the same
 * object. Each toggle change calls a setter on the monitor, which updates the material.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Activities.Priority_Quiz.ExpressionHack.View
{
    [RequireComponent(typeof(HackMonitor))]
    public class HackMonitorDebugger : MonoBehaviour
    {
        [SerializeField]
        private Toggle useCurve;
        [SerializeField]
        private Toggle useVignette;
        [SerializeField]
        private Toggle useConvergence;
        [SerializeField]
        private Toggle useScanLines;

        HackMonitor monitor;

        void Start()
        {
            // RequireComponent makes sure HackMonitor is present, so this lookup finds it.
            monitor = GetComponent<HackMonitor>();

            // The monitor's flags are changed only when a toggle changes; the toggles' starting
            // states are not copied to the monitor here.
            useCurve.onValueChanged.AddListener(OnUseCurveChanged);
            useVignette.onValueChanged.AddListener(OnUseVignetteChanged);
            useConvergence.onValueChanged.AddListener(OnUseConvergenceChanged);
            useScanLines.onValueChanged.AddListener(OnUseScanLinesChanged);

        }

        void OnDestroy()
        {

            // Removes the same handlers added in Start, so the toggles keep no reference to this
            // destroyed component.
            useCurve.onValueChanged.RemoveListener(OnUseCurveChanged);
            useVignette.onValueChanged.RemoveListener(OnUseVignetteChanged);
            useConvergence.onValueChanged.RemoveListener(OnUseConvergenceChanged);
            useScanLines.onValueChanged.RemoveListener(OnUseScanLinesChanged);
        }
        void OnUseCurveChanged(bool value)
        {
            monitor.UseCurve = value;
        }
        void OnUseVignetteChanged(bool value)
        {
            monitor.UseVignette = value;
        }
        void OnUseConvergenceChanged(bool value)
        {
            monitor.UseConvergence = value;
        }
        void OnUseScanLinesChanged(bool value)
        {
            monitor.UseScanLines = value;
        }
    }
}
