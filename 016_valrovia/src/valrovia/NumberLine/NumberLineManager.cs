/*
 * Recenters the number line. On Start, and whenever Reset is called, it restores the controller's
 * starting ten power and moves the line by the strategy manager's last point, or by the configured
 * start position when there is none.
 */
using System;
using UnityEngine;
using VALROVIA.NumberLine.Strategy;
using Zenject;

namespace VALROVIA.NumberLine
{
    public class NumberLineManager : MonoBehaviour
    {
        [Inject] private INumberLineController numberLineController = default;
        [Inject] private StrategyManager strategyManager = default;
        public NumberLineGameMode NumberLineMode => numberLineMode;
        /// <summary>
        /// Serialized default that SetGameMode replaces at run time.
        /// </summary>
        [SerializeField] private NumberLineGameMode numberLineMode = default;

        public void SetGameMode(NumberLineGameMode mode)
        {
            numberLineMode = mode;
        }

        private void Start()
        {
            Reset();
        }

        /// <summary>
        /// The ten power is set back to its starting value first, because the unit distance used for the
        /// target position depends on it.
        /// </summary>
        public void Reset ()
        {
            var lastPoint = strategyManager.LastPoint;
            var numberLineBorn = numberLineController.NumberLineBornParameters;

            numberLineController.SetGraduationTenPower(numberLineBorn.StartTenPower);

            // Example: a zoomed step of 3 at ten power 1 gives 0.3 per unit, so a value of 5
            // targets -1.5.
            var unitDistance = numberLineController.GraduationStepZoomed / System.Math.Pow(10, numberLineController.GradutationTenPower);
            var targetPosition = -((lastPoint != null) ? lastPoint.FullValue : numberLineBorn.StartPosition) * (unitDistance);

            numberLineController.MoveToPosition(targetPosition, 0.1F);
        }
    }
}
