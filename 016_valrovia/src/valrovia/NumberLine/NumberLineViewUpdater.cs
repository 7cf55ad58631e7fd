/*
 * Bridges number-line update notifications to the view. Its [Inject] method registers it with the
 * requester controller, and OnDestroy unregisters it. On each notification it rebuilds one reused
 * list of graduations: screen graduations from the controller's number line, sorted, then passed
 * with the born parameters' minimum and maximum origin positions. The view then receives that list
 * along with the same bounds.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace VALROVIA.NumberLine
{
    /// <summary>
    /// Ask the number line view to refresh per timed periods.
    /// </summary>
    public class NumberLineViewUpdater : MonoBehaviour, INumberLineUpdatedRequester
    {
        [Inject]
        private INumberLineController numberLineController;

        [Inject]
        private INumberLineView numberLineView;

        #region private fields
        private List<NumberLinePoint> graduationsToDisplay = new List<NumberLinePoint>();
        private INumberLineUpdatedRequesterController numberLineUpdatedRequesterController;
        #endregion

        #region INumberLineUpdatedRequester interface

        public void NumberLineUpdated(INumberLine _numberline)
        {
            CalculGraduationsToDisplay(_numberline);
            RefreshView(_numberline);
        }

        private void CalculGraduationsToDisplay(INumberLine _numberline)
        {
            graduationsToDisplay.Clear();
            // Graduations are read from the controller's NumberLine, not from the _numberline
            // argument.
            numberLineController.NumberLine.GraduationsCalculator.GetScreenGraduations(numberLineController.NumberLine.LineParametersGetters, ref graduationsToDisplay);
            // List.Sort uses NumberLinePoint's default comparer, so the view receives graduations
            // in that order.
            graduationsToDisplay.Sort();
            GraduationsUtils.BornGraduations(numberLineController.NumberLineBornParameters.MinimumOriginPosition, numberLineController.NumberLineBornParameters.MaximumOriginPosition, ref graduationsToDisplay);
        }

        public void RefreshView(INumberLine _numberline)
        {
            CalculGraduationsToDisplay(_numberline);
            numberLineView.RefreshView(graduationsToDisplay, numberLineController.NumberLineBornParameters.MinimumOriginPosition, numberLineController.NumberLineBornParameters.MaximumOriginPosition);
        }

        #endregion

        /// <summary>
        /// Zenject calls [Inject] methods after injecting fields, so registration happens as soon
        /// as the controller is available.
        /// </summary>
        [Inject]
        private void InjectNumberLineUpdatedRequester(INumberLineUpdatedRequesterController _numberLineUpdatedRequesterController)
        {
            this.numberLineUpdatedRequesterController = _numberLineUpdatedRequesterController;
            this.numberLineUpdatedRequesterController.RegisterNumberLineUpdatedRequester(this);
        }
        private void OnDestroy()
        {
            if(numberLineUpdatedRequesterController != null)
            {
                numberLineUpdatedRequesterController.UnRegisterNumberLineUpdatedRequester(this);
            }
        }
    }
}
