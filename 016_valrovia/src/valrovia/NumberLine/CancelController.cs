/*
 * Undoes user actions on the number line in two ways. A full clear cancels every pending
 * cancelable view, clears the current strategy, resets the number line and then raises onClear.
 * The single-step undo cancels the pending views if there are any, and otherwise removes the
 * strategy's last point.
 */
using System;
using UnityEngine;
using Zenject;
using VALROVIA.NumberLine.Strategy;

namespace VALROVIA.NumberLine
{
    public class CancelController : MonoBehaviour
    {

        [Inject]
        NumberLineManager numberLineManager;

        [Inject]
        ICancelableManager cancelableManager;

        [Inject]
        StrategyManager strategyManager;

        public event Action onClear;

        public void ClearCurrentStrategy()
        {
            cancelableManager.Cancel();//cancel view

            ClearStrategy();

            numberLineManager.Reset();

            onClear?.Invoke();
        }

        void ClearStrategy()
        {
            strategyManager.ClearCurrentStrategy();
        }

        /// <summary>
        /// Cancel the past step
        /// </summary>
        public void CanceLastAction()
        {


            // Pending views come first: all of them are cancelled together, and the strategy point
            // stays until a later call finds the list empty.
            if (cancelableManager.CurrentCancelables.Count > 0)
            {
                cancelableManager.Cancel();
            }
            else{
                NumberLinePoint point = strategyManager.LastPoint;
                strategyManager.RemoveStrategyPoint(point);
            }
           

        }
      



    }
}
