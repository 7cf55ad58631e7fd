/*
 * Keeps a list of pending cancelable objects with no duplicates, cancels them all at once, and
 * raises onCancel after the list is emptied.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace VALROVIA.NumberLine
{
    public class CancelableManager : MonoBehaviour, ICancelableManager
    {
        [SerializeField]
        List<ICancelable> currentCancelables = new List<ICancelable>();
        public List<ICancelable> CurrentCancelables => currentCancelables;

        public event Action onCancel;

        public void AddCancelable(ICancelable _cancelable)
        {
            if (!currentCancelables.Contains(_cancelable))
            {
                currentCancelables.Add(_cancelable);
            }
        }

        public void RemoveCancelable(ICancelable _cancelable)
        {
            if (currentCancelables.Contains(_cancelable))
            {
                currentCancelables.Remove(_cancelable);
            }
        }

        public void Cancel()
        {
            // Iterates over a snapshot so a Cancel implementation can call RemoveCancelable or
            // AddCancelable without breaking the loop; anything added during the loop is still
            // wiped by the Clear below without being cancelled.
            foreach (var _cancelable in currentCancelables.ToArray())
            {
                _cancelable.Cancel();
            }

            currentCancelables.Clear();

            onCancel?.Invoke();
        }

    }
}
