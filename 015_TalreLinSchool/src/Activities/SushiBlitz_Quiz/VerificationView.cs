/*
 * A view with a label and a background image: SetValue writes the label text and SetColor tints
 * the background.
 */
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;

namespace TalreLin.School.Activities.SushiBlitz_Quiz 
{
    public class VerificationView : View
    {
        #region private fields and properties
        [SerializeField] private Text text;
        [SerializeField] private Image background;

        #endregion

        #region Public methods

        public void SetValue(string _value) {
            text.text = _value;
        }

        public void SetColor(Color _color) {
            background.color = _color;
        }
        #endregion
    }
}
