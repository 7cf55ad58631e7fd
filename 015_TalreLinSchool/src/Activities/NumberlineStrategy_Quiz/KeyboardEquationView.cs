using UnityEngine;

namespace VALROVIA.NumberLine.Strategy
{
    /// <summary>
    /// The jump equation shown beside the keypad; the solve quiz hides it while its own answer input is open.
    /// </summary>
    public class KeyboardEquationView : MonoBehaviour
    {
        public void Show(bool _show)
        {
            gameObject.SetActive(_show);
        }
    }
}
