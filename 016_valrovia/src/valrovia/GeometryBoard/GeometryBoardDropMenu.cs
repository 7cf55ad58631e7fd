using UnityEngine;

namespace VALROVIA.GeometryBoard
{
    /// <summary>
    /// A menu that drops open under its button; a tap anywhere outside a drop menu closes them all.
    /// </summary>
    public class GeometryBoardDropMenu : MonoBehaviour
    {
        [SerializeField] GameObject content;

        public void Show(bool show)
        {
            content.SetActive(show);
        }

        /// <summary>
        /// The menu button's handler.
        /// </summary>
        public void Toggle()
        {
            Show(!content.activeSelf);
        }
    }
}
