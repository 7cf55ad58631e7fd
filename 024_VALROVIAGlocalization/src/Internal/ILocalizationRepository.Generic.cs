/*
 * Typed repository of localizations: it adds and removes entries, looks up entries or their
 * resources by key, and enumerates as typed localizations.
 */
using System.Collections.Generic;

namespace VALROVIA.Glocalization.Internal
{
    public interface ILocalizationRepository<T> : ILocalizationRepository, IEnumerable<ILocalization<T>>
    {
        void Add(ILocalization<T> localization);
        T Get(string key);
        ILocalization<T> GetLocalization(string key);
        void Remove(ILocalization<T> localization);
    }
}
