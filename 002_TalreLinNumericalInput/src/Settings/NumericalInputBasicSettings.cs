/*
 * Applies inspector switches once at Start: it shows or hides the close button and the background
 * close button, and enables or disables dragging. A reference left unassigned is skipped rather
 * than failing.
 */
using UnityEngine;

namespace TalreLin.NumericalInput.Settings
{
    public class NumericalInputBasicSettings : MonoBehaviour
    {
        /// <summary>
        /// Defaults: the plain close button off, the background close button on, dragging on.
        /// </summary>
        [SerializeField] private bool activeCloseButton;
        [SerializeField] private bool activeBackgroundCloseButton = true;
        [SerializeField] private bool canDrag = true;
        
        [SerializeField] protected NumericalInput.CloseButton.NumericalInputCloseButton closeButton;
        [SerializeField] protected NumericalInput.CloseButton.NumericalInputBackgroundCloseButton backgroundCloseButton;
        [SerializeField] protected DragControl dragControl;
        
        protected virtual void Start()
        {
            if (closeButton != null)
            {
                closeButton.Active(activeCloseButton);
            }

            if (backgroundCloseButton != null)
            {
                backgroundCloseButton.Active(activeBackgroundCloseButton);
            }

            if (dragControl != null)
            {
                dragControl.enabled = canDrag;
            }
        }
    }
}
