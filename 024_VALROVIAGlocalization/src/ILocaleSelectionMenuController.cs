/*
 * Locale handler that is given a selection menu view and a separate launcher button view.
 */
namespace VALROVIA.Glocalization
{
    public interface ILocaleSelectionMenuController : ILocaleHandler
    {
        void SetLocaleChoiceMenu(ILocaleSelectionMenu localeSelectionMenu);
        void SetLocaleChoiceMenuLauncher(ILocaleSelectionMenuButton localeSelectionMenuButton);
    }
}
