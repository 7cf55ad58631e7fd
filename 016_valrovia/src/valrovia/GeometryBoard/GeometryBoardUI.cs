using UnityEngine;
using UnityEngine.UI;

namespace VALROVIA.GeometryBoard
{
    /// <summary>
    /// The board's menu: delete and fill buttons for the selected point or band, the grid toggle
    /// and the drop menus.
    /// </summary>
    public class GeometryBoardUI : MonoBehaviour
    {
        [SerializeField] Button btnDelete;
        [SerializeField] Button btnFill;
        [SerializeField] Toggle toggleShowGrid;

        GeometryBoardMain main;
        GeometryBoardDropMenu[] dropMenus;

        void Awake()
        {
            main = FindObjectOfType<GeometryBoardMain>();
            dropMenus = GetComponentsInChildren<GeometryBoardDropMenu>(true);
        }

        /// <summary>
        /// Nothing is selected any more: the buttons that act on a selection are disabled and the
        /// drop menus close.
        /// </summary>
        public void ResetMenu()
        {
            SetBtnDeleteEnabled(false);
            SetBtnFillEnabled(false);
            HideAllDropMenus();
        }

        public void SetBtnDeleteEnabled(bool enabled)
        {
            btnDelete.interactable = enabled;
        }

        public void SetBtnFillEnabled(bool enabled)
        {
            btnFill.interactable = enabled;
        }

        public void HideAllDropMenus()
        {
            foreach (var menu in dropMenus)
            {
                menu.Show(false);
            }
        }

        /// <summary>
        /// The grid toggle's handler; also called by the board to set the toggle and the grid.
        /// </summary>
        public void OnToggleShowGrid(bool show)
        {
            toggleShowGrid.SetIsOnWithoutNotify(show);
            main.ShowBoardGrid(show);
        }
    }
}
