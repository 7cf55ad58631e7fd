/*
 * Untyped repository of localizations keyed by string. It reports its localization type, checks
 * for keys, adds entries, removes them by key or by instance, fetches an entry without generics
 * and lists its keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace VALROVIA.Glocalization.Internal
{
    public interface ILocalizationRepository : IEnumerable<ILocalization>
    {
        Type GetLocalizationType();
        bool ContainsKey(string key);
        void Add(ILocalization localization);
        void Remove(string key);
        void Remove(ILocalization localization);
        ILocalization GetLocalizationNonGeneric(string key);
        
        IEnumerable<string> Keys { get; }
    }
}
