/*
 * Vertical counterpart whose side (Default, Left or Right) is set in the inspector and read-only
 * from code. Any side other than Default turns off both close buttons and dragging at Start
 * instead of applying the base settings.
 */
namespace TalreLin.NumericalInput.Settings
{
    public class NumericalInputVerticalSettings : NumericalInputBasicSettings
    {
        public enum DisplaySide
        {
            Default,
            Left,
            Right,
        }

        public DisplaySide CurrentDisplaySide { get { return currentDisplaySide; } }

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
