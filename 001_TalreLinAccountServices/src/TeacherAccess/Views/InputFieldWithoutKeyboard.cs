/*
 * An InputField that sets keyboardType to the raw value -1, rather than a named enum member,
 * before the base Start runs.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.AccountServices.TeacherAccess.Views
{
    public class InputFieldWithoutKeyboard : InputField
    {
        protected override void Start()
        {
            DisableMobileKeyboardInput();
            base.Start();
        }

        private void DisableMobileKeyboardInput()
        {
            keyboardType = (TouchScreenKeyboardType) (-1);
        }
    }
}
