/*
 * Works out which localization modules apply to a locale and turns their bundle entries into
 * loaded bundles. Modules come first from the locale itself, then from each registered provider.
 * Loading walks every entry of those modules: Standard bundles come from Resources and are cached,
 * and External bundles go to the first registered parser whose extension and localization type
 * match. Unloading walks the same modules and releases only cached bundles. The parameterless
 * obtain, load and unload use the UI locale, so OnLocaleSet has to run before them.
 */
using System;
using System.Collections.Generic;
using Zenject;
using UnityEngine;
using UnityEngine.UI;
using VALROVIA.Core;
using IO = System.IO;

namespace VALROVIA.Glocalization
{
  /// <summary>
  /// A default implementation of a manager for localization modules
  /// </summary>
  public class LocalizationModuleManager : ILocaleHandler
  {
    /// <summary>
    /// localeUI is used by the parameterless obtain, load and unload. Both stay null until
    /// OnLocaleSet runs.
    /// </summary>
    private Glocale locale, localeUI;
    /// <summary>
    /// Cache keyed by bundle entry. Load adds each bundle it loads from Resources. Unload removes
    /// entries from it and unloads their assets.
    /// </summary>
    private readonly Dictionary<LocalizationBundleEntry, ILocalizationBundle> localizationBundleMap
      = new Dictionary<LocalizationBundleEntry, ILocalizationBundle>();
    /// <summary>
    /// Kept in registration order, and Load takes the first parser that matches an external entry,
    /// so when two parsers match, the earlier one wins.
    /// </summary>
    private readonly List<ILocalizationBundleParser>    bundleParsers    = new List<ILocalizationBundleParser>();
    private readonly List<ILocalizationModuleProvider>  moduleProviders = new List<ILocalizationModuleProvider>();

    #region  Init

		/// <summary>
		/// Providers are registered before parsers, and a duplicate in either sequence throws
		/// ArgumentException, so construction fails.
		/// </summary>
		public LocalizationModuleManager(
      IEnumerable<ILocalizationModuleProvider> localizationModuleProviders,
      IEnumerable<ILocalizationBundleParser> localizationBundleParsers)
    {
      foreach(var localizationModuleProvider in localizationModuleProviders)
      {
        RegisterModuleProvider(localizationModuleProvider);
      }
      foreach(var localizationBundleParser in localizationBundleParsers)
      {
        RegisterBundleParserNonGeneric(localizationBundleParser);
      }
    }

    /// <summary>
    /// Only stores the two locales and loads or unloads nothing, so bundles cached for an earlier
    /// locale stay in the map until they are unloaded explicitly.
    /// </summary>
    public void OnLocaleSet(Glocale locale, Glocale localeUI)
    {
      this.locale = locale;
      this.localeUI = localeUI;
    }

    #endregion

    #region  ILocalizationModuleHandler

    /// <summary>
    /// Nothing runs until the result is enumerated, and providers are asked again on each
    /// enumeration. A locale with two own modules and one provider returning three yields five
    /// modules, its own first. A null locale throws NullReferenceException on the first MoveNext.
    /// </summary>
    public IEnumerable<LocalizationModule> ObtainLocalizationModules(Glocale locale)
    {
      foreach(var localizationModule in locale.LocalizationModules)
      {
        yield return localizationModule;
      }
      foreach(var localizationModuleProvider in moduleProviders)
      {
        var localizationModules = localizationModuleProvider.GetLocalizationModules(locale);
        foreach(var localizationModule in localizationModules)
        {
          yield return localizationModule;
        }
      }
    }

    public IEnumerable<LocalizationModule> ObtainLocalizationModules()
    {
      return ObtainLocalizationModules(localeUI);
    }

    /// <summary>
    /// Every entry is resolved eagerly into one list, in module order. The first missing resource,
    /// empty path or unmatched parser throws and discards everything loaded so far. An entry whose
    /// mode is neither Standard nor External adds nothing.
    /// </summary>
    public IEnumerable<ILocalizationBundle> LoadLocalizationModules(Glocale locale)
    {
      var result = new List<ILocalizationBundle>();
      foreach(var localizationModule in ObtainLocalizationModules(locale))
      {
        foreach(var entry in localizationModule.LocalizationBundleEntries)
        {
          // An entry loaded by an earlier call, or earlier in this same loop, is reused without
          // touching Resources again.
          if(localizationBundleMap.ContainsKey(entry))
          {
            result.Add(localizationBundleMap[entry]);
            continue;
          }

          if(entry.LocalizationBundleMode == LocalizationBundleMode.Standard)
          {
            // The as cast gives null both when nothing exists at the path and when the asset does
            // not implement ILocalizationBundle, and both cases throw below.
            var localizationBundle = Resources.Load(entry.LocalizationBundleResourcePath) as ILocalizationBundle;
            if(localizationBundle == null)
            {
              throw new InvalidOperationException("The bundle with path " +
                entry.LocalizationBundleResourcePath + " was not found");
            }
            // Only Standard bundles go into the cache, and the cache is all that Unload releases.
            localizationBundleMap[entry] = localizationBundle;
            result.Add(localizationBundle);
            continue;
          }
          else if(entry.LocalizationBundleMode == LocalizationBundleMode.External)
          {
            var bundlePath = entry.LocalizationBundlePath;
            // The extension and the emptiness check use LocalizationBundlePath, and Parse its
            // Resources path. The dot is removed, so "strings.csv" becomes
            // "csv" to compare with ExternalBundleExtension.
            var extension = IO.Path.GetExtension(entry.LocalizationBundlePath).Replace(".", "");

            if(string.IsNullOrEmpty(bundlePath))
            {
              throw new InvalidOperationException("The path for bundle in module " +
                localizationModule.name + " is null or empty");
            }

            // List.Find returns the first parser whose extension and LocalizationType simple name
            // both equal the entry's.
            var bundleParser = bundleParsers.Find(p =>
              p.ExternalBundleExtension == extension && p.LocalizationType.Name == entry.LocalizationTypeName);
            if(bundleParser == null)
            {
              throw new InvalidOperationException("No compatible parser for external localization bundle: '" +
                entry.LocalizationBundlePath + "'");
            }

            // The parsed bundle is not cached, so every load parses it again and Unload never
            // releases it.
            result.Add(bundleParser.Parse(entry.LocalizationBundleResourcePath));

            continue;
          }
        }
      }
      return result;
    }

    public IEnumerable<ILocalizationBundle> LoadLocalizationModules()
    {
      return LoadLocalizationModules(localeUI);
    }

    /// <summary>
    /// Only cached entries are released, so External bundles and entries never loaded are skipped.
    /// An entry shared by two modules is released once, because the first pass removes it.
    /// </summary>
    public void UnloadLocalizationModules(Glocale locale)
    {
      foreach(var localizationModule in ObtainLocalizationModules(locale))
      {
        foreach(var entry in localizationModule.LocalizationBundleEntries)
        {
          if(localizationBundleMap.ContainsKey(entry))
          {
            var bundle = localizationBundleMap[entry];
            localizationBundleMap.Remove(entry);
            // The entry is removed before UnloadAsset runs, so a later Load for it goes back to
            // Resources.
            Resources.UnloadAsset(bundle as UnityEngine.Object);
          }
        }
      }
    }

    /// <summary>
    /// This uses localeUI, as the parameterless load does.
    /// </summary>
    public void UnloadLocalizationModules()
    {
      UnloadLocalizationModules(this.localeUI);
    }

    /// <summary>
    /// Contains uses the provider's Equals, so registering the same instance twice throws
    /// ArgumentException and leaves the list unchanged.
    /// </summary>
    public void RegisterModuleProvider(ILocalizationModuleProvider moduleProvider)
    {
      if(moduleProviders.Contains(moduleProvider))
        throw new ArgumentException("The given module provider " + moduleProvider + " has already been registered");
      moduleProviders.Add(moduleProvider);
    }

    public void UnregisterModuleProvider(ILocalizationModuleProvider moduleProvider)
    {
      if(!moduleProviders.Contains(moduleProvider))
        throw new ArgumentException("The given module provider " + moduleProvider + " has not yet been registered");
      moduleProviders.Remove(moduleProvider);
    }

    public void RegisterBundleParser<T>(ILocalizationBundleParser<T> bundleParser)
    {
      RegisterBundleParserNonGeneric(bundleParser);
    }

    /// <summary>
    /// The generic RegisterBundleParser forwards here, and duplicates found with the parser's
    /// Equals are rejected with ArgumentException.
    /// </summary>
    public void RegisterBundleParserNonGeneric(ILocalizationBundleParser bundleParser)
    {
      if(bundleParsers.Contains(bundleParser))
      {
        throw new ArgumentException("The parser '" +  bundleParser.GetType().Name +
          "' was already registered into the localization system");
      }
      bundleParsers.Add(bundleParser);
    }

    /// <summary>
    /// A parser that was never added throws ArgumentException. Once a parser is removed, Load no
    /// longer considers it for external entries.
    /// </summary>
    public void UnregisterBundleParser<T>(ILocalizationBundleParser<T> bundleParser)
    {
      if(!bundleParsers.Contains(bundleParser))
      {
        throw new ArgumentException("The parser '" +  bundleParser.GetType().Name +
          "' has not yet been registered into the localization system");
      }
      bundleParsers.Remove(bundleParser);
    }

    #endregion
  }
}
