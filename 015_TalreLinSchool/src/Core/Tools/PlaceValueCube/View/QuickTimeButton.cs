/*
 * A quick-time button that counts a click on its Button as success once launched.
 */
using TalreLin.School.Utilities.QuickTimeButton;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Core.Tools.PlaceValueCube.View
{
    public class QuickTimeButton : QuickTimeButtonCanvas
    {
        [SerializeField] private Button button;

        public override void Launch()
        {
            base.Launch();
            // Each Launch adds one more listener, so after a second launch one click calls Success
            // twice.
            button.onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
            Success();
        }
    }
}
