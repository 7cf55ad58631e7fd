/*
 * Declares an initialize step and a localize call that takes a locale, a manager and a force flag
 * defaulting to false.
 */
namespace VALROVIA.Glocalization
{
    public interface ILocalizer
    {
        void Initialize();
        void Localize(Glocale locale, LocalizationManager localizationManager, bool force = false);
    }
}
