/*
 * A parser turns a bundle path into a localization bundle. It declares the localization type it
 * produces and the external asset type, file extension and format name it reads, and the generic
 * form adds a typed parse.
 */
using System;

namespace VALROVIA.Glocalization
{
    public interface ILocalizationBundleParser
    {
        Type LocalizationType { get; }
        
        Type ExternalBundleType { get; }
        string ExternalBundleExtension { get; }
        string ExternalBundleFormat { get; }

        ILocalizationBundle Parse(string bundlePath);
    }

    public interface ILocalizationBundleParser<T> : ILocalizationBundleParser
    {
        ILocalizationBundle<T> ParseGeneric(string bundlePath);
    }
}
