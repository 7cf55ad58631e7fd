/*
 * Yields the localization modules to use for a given locale.
 */
using System.Collections.Generic;

namespace VALROVIA.Glocalization
{
    public interface ILocalizationModuleProvider
    {
        IEnumerable<LocalizationModule> GetLocalizationModules(Glocale locale);
    }
}
