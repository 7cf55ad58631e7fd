/*
 * Reads and sets the control panel's current input style, which is a
 * ControlPanelInputPipeController.Style value.
 */
namespace TalreLin.School.Core.Menus.ControlPanel.Interface
{
    public interface IControlPanelInputStyleController
    {
        ControlPanelInputPipeController.Style CurrentStyle { get; }
        void SetStyle(ControlPanelInputPipeController.Style style);
    }
}
