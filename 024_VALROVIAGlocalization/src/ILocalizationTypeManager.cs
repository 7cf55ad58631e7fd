/*
 * Looks up localized objects of one type by key, either with no locale argument or with an
 * explicit locale. It also checks whether a key exists and lists the keys for a locale. The
 * generic form returns values already typed as T, and every manager also receives locale changes.
 */
using System;
using System.Collections.Generic;

namespace VALROVIA.Glocalization
{
    public interface ILocalizationTypeManager : ILocaleHandler
    {
        Type LocalizationType { get; }
        Type LocalizationBundleType { get; }

        object GetObject(string key);
        object GetObject(string key, Glocale locale);

        bool ContainsKey(string key);
        bool ContainsKey(string key, Glocale locale);

        IEnumerable<string> GetKeys(Glocale locale);
    }
    public interface ILocalizationTypeManager<T> : ILocalizationTypeManager
    {
        T Get(string key);
        T Get(string key, Glocale locale);
    }
}
