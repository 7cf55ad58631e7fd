/*
 * Writes each value the injected numerical keyboard validates into a Text field, using
 * double.ToString for the format.
 */
using UnityEngine;
using Zenject;
using UnityEngine.UI;

namespace VALROVIA.NumericalInputTemporary
{
    public class NumericalInputTest : MonoBehaviour
    {
        [SerializeField] private Text textResultl = null;

        [Inject] private NumericalKeyboard keyBoard = null;

        // Start is called before the first frame update
        void Start()
        {
            // Subscribed in Start, so values validated before Start are not shown.
            this.keyBoard.onValidate += ShowResult;
        }

        private void ShowResult(double value)
        {
            this.textResultl.text = value.ToString();
        }
    }
}
