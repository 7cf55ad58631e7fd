using System;
using System.Collections.Generic;
using VALROVIA.Core.Framework;

namespace VALROVIA.Glocalization
{
    /// <summary>
    /// An enumerable set of localizations that all share one LocalizationType.
    /// </summary>
    public interface ILocalizationBundle : IEnumerable<ILocalization>, IScriptableObject
    {
        Type LocalizationType { get; }
    }

    /// <summary>
    /// A bundle whose localizations are all of type T, enumerable as such.
    /// </summary>
    public interface ILocalizationBundle<T> : ILocalizationBundle, IEnumerable<ILocalization<T>>
    {
    }
}
