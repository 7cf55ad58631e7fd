/*
 * A settings menu view exposed only through showing or hiding itself.
 */
namespace TalreLin.AccountServices.StatusMenu.Views
{
    public interface ISettingsMenuView
    {
        void SetVisible(bool visible);
    }
}
