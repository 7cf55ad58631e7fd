/*
 * Horizontal settings that add a display side. At Start, any side other than Default switches off
 * both close buttons and dragging, and the base switches are not applied. Setting
 * CurrentDisplaySide raises onDisplaySideChanged only when the value actually differs.
 */
using System;

namespace TalreLin.NumericalInput.Settings
{
    public class NumericalInputHorizontalSettings : NumericalInputBasicSettings
    {
        public enum DisplaySide
        {
            Default,
            Bottom
        }

        public event Action onDisplaySideChanged;

        public DisplaySide CurrentDisplaySide
        {
            get { return currentDisplaySide; }
            set
            {
                if (currentDisplaySide == value) return;
                currentDisplaySide = value;

                onDisplaySideChanged?.Invoke();
            }
        }

        protected override void Start()
        {
            if (currentDisplaySide != DisplaySide.Default)
            {
                closeButton.Active(false);
                backgroundCloseButton.Active(false);

                dragControl.enabled = false;

                return;
            }
            
            base.Start();
        }

        [UnityEngine.SerializeField] DisplaySide currentDisplaySide;
    }
}
