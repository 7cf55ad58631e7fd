/*
 * Callbacks that receive the locale, localizer and manager before and after a localization pass.
 */
namespace VALROVIA.Glocalization
{
    public interface ILocalizerCallbackReceiver
    {
        void OnBeforeLocalize(Glocale locale, Localizer localizer, LocalizationManager localizationManager);
        void OnAfterLocalize(Glocale locale, Localizer localizer, LocalizationManager localizationManager);
    }
}
