/*
 * Glocale assets describe one locale: its .NET culture name, a display name, flag sprites, a base
 * locale and a list of localization modules, and convert implicitly to a culture name string or a
 * CultureInfo. LocaleManager holds the registered Glocales, the default and current locale for
 * content and for UI, and a priority-ordered list of ILocaleHandler objects. Construction applies
 * the settings, which sets both current locales to the defaults, and then registers the injected
 * handlers; Initialize later pushes the pair to every handler. Each SetLocale or SetLocaleUI call
 * that changes a value sends both current locales to all handlers, highest priority first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using VALROVIA.Glocalization.Plugin;

namespace VALROVIA.Glocalization
{
    /// <summary>
    /// Marker with no members; it only tags string fields such as cultureName.
    /// </summary>
    public class CultureInfoAttribute : PropertyAttribute
    {
    }

    [CreateAssetMenu(fileName = "Locale", menuName = "TalreLin/Glocalization/Create Locale", order = 0)]
    public class Glocale : ScriptableObject
    {
        [Tooltip("This is a name written in the language of the culture, to be displayed to the user")]
        [SerializeField]
        private string displayName;

        [CultureInfo]
        [SerializeField]
        private string cultureName;

        [SerializeField]
        [Tooltip("When using cascade locale management it defines the locale this locale is based on")]
        private Glocale baseLocale;

        [SerializeField]
        private Sprite flagSmall;

        [SerializeField]
        private Sprite flagMedium;

        [SerializeField]
        private Sprite flagBig;

        // Our converted culture info
        private System.Globalization.CultureInfo cultureInfo;

        /// <summary>
        /// Yields the raw culture name, so a Glocale can stand in wherever a culture name string is
        /// expected; a null locale throws NullReferenceException.
        /// </summary>
        public static implicit operator string(Glocale locale)
        {
            return locale.cultureName;
        }

        /// <summary>
        /// Unlike the CultureInfo property, this conversion does not store what it creates: until
        /// that property has been read once, every conversion builds a new CultureInfo from
        /// cultureName.
        /// </summary>
        public static implicit operator System.Globalization.CultureInfo(Glocale locale)
        {
            if (locale.cultureInfo == null)
            {
                return new System.Globalization.CultureInfo(locale.cultureName);
            }
            
            return locale.cultureInfo;
        }
        
        /// <summary>
        /// Name of the locale to be diplayed to user
        /// </summary>
        public string DisplayName
        {
            get
            {
                // Falls back to the technical culture name when no display name was entered, e.g.
                // an empty displayName with cultureName "de-DE" shows "de-DE".
                return displayName.Length <= 0 ? cultureName : displayName;
            }
        }
        
        /// <summary>
        /// Technical name of the culture as defined in .NET documentation
        /// </summary>
        public string CultureName => cultureName;
        
        /// <summary>
        /// Built on first read and cached afterwards; a cultureName that .NET does not recognise
        /// makes that first read throw CultureNotFoundException.
        /// </summary>
        public System.Globalization.CultureInfo CultureInfo
        {
            get
            {
                if (cultureInfo == null)
                {
                    cultureInfo = new System.Globalization.CultureInfo(cultureName);
                }

                return cultureInfo;
            }
        }
        
        /// <summary>
        /// Define the locale that this locale is based on.
        /// Useful when using cascade management to ensure fallback.
        /// </summary>
        public Glocale BaseLocale => baseLocale;

        /// <summary>
        /// Flag of the country speaking this locale
        /// </summary>
        public Sprite FlagSmall => flagSmall;
        
        /// <summary>
        /// Flag of the country speaking this locale
        /// </summary>
        public Sprite FlagMedium => flagMedium;
        
        /// <summary>
        /// Flag of the country speaking this locale
        /// </summary>
        public Sprite FlagBig => flagBig;

        /// <summary>
        /// FormerlySerializedAs lets assets saved with the field named localeBundles load their
        /// list into this field.
        /// </summary>
        [FormerlySerializedAs("localeBundles")]
        [SerializeField]
        private List<LocalizationModule> localizationModules = new List<LocalizationModule>();
        public List<LocalizationModule> LocalizationModules => localizationModules;
    }

    public static class ILocaleHandlerExtensions
    {
        /// <summary>
        /// Handlers that do not implement IPrioritizable rank at priority 0, so a handler with a
        /// negative priority is notified after them.
        /// </summary>
        public static int Priority(this ILocaleHandler self)
        {
            return self is IPrioritizable ? ((IPrioritizable) self).Priority : 0;
        }
    }

    [CreateAssetMenu(fileName = "Locale", menuName = "TalreLin/Glocalization/Create Locale Test", order = 10)]
    public class Locale : ScriptableObject
    {
    }


    /// <summary>
    /// The implementation of this interface is mandatory if the asset changes depending on its locale.
    /// The implementation of this locale should be a singleton instance since handlers will be in charge
    /// of notifying it and update the presented asset according to the new locale.
    /// </summary>
    public interface ILocaleHandler
    {
        /// <summary>
        /// Called whenever the locale changes
        /// 
        /// Actions to be invoked on change:
        /// - Call bundle manager's attach bundle:
        ///     This will instantiate player prefab matching locale
        /// - Call string bundle manager's attach bundle
        /// - Call image bundle manager's attach bundle
        /// </summary>
        /// <param name="locale"></param>
        /// <param name="localeUI"></param>
        void OnLocaleSet(Glocale locale, Glocale localeUI);
    }

    /// <summary>
    /// Manage Glocale instances and dictate the current locale
    /// </summary>
    public class LocaleManager : Zenject.IInitializable
    {
        private bool initialized;
        /// <summary>
        /// Kept sorted by descending Priority() by RegisterLocaleHandler; notifications walk it in
        /// this order.
        /// </summary>
        private readonly List<ILocaleHandler> localeHandlers = new List<ILocaleHandler>();
        /// <summary>
        /// Holds no duplicates, since RegisterLocale rejects a locale already present; lookups
        /// return the first match in this order.
        /// </summary>
        private readonly List<Glocale> locales = new List<Glocale>();

        public Glocale DefaultLocale { get; private set; }

        public Glocale DefaultLocaleUI { get; private set; }

        public Glocale CurrentLocale { get; private set; }

        public Glocale CurrentLocaleUI { get; private set; }

        private LocaleSettings localeSettings;

        public IEnumerable<Glocale> AvailableLocales => locales;

        /// <summary>
        /// SetLocaleSettings runs first, so by the time handlers are registered both current
        /// locales are set and Initialized is true: each handler gets OnLocaleSet here during
        /// registration and again when Initialize runs.
        /// </summary>
        public LocaleManager(LocaleSettings localeSettings, IEnumerable<ILocaleHandler> handlers)
        {
            SetLocaleSettings(localeSettings);

            foreach (ILocaleHandler handler in handlers)
            {
                RegisterLocaleHandler(handler);
            }
        }
        
        /// <summary>
        /// Uses UnityEngine.Object's bool conversion, so it is false if either current locale is
        /// null or a destroyed asset.
        /// </summary>
        public bool Initialized => CurrentLocale && CurrentLocaleUI;

        /// <summary>
        /// As a Zenject.IInitializable it runs after construction and sends the current pair to
        /// every handler registered so far.
        /// </summary>
        public void Initialize()
        {
            NotifyLocaleHandlers();
        }

        /// <summary>
        /// Throws before changing anything if either default is missing; otherwise it replaces the
        /// locale list and resets both current locales to the defaults without notifying handlers,
        /// so only a later Initialize, or a SetLocale or SetLocaleUI call that changes a value,
        /// will tell them.
        /// </summary>
        public void SetLocaleSettings(LocaleSettings localeSettings)
        {
            if (!localeSettings.DefaultLocale)
            {
                throw new ArgumentException("Invalid locale settings: default locale must be defined");
            }

            if (!localeSettings.DefaultLocaleUI)
            {
                throw new ArgumentException("Invalid locale settings: default locale UI must be defined");
            }

            this.localeSettings = localeSettings;
            
            // The list is cleared before re-registering, so a locale listed twice in the settings
            // makes RegisterLocale throw partway, leaving the list partly filled and the current
            // locales as they were before.
            locales.Clear();
            foreach (Glocale locale in localeSettings.Locales)
            {
                RegisterLocale(locale);
            }

            DefaultLocale = localeSettings.DefaultLocale;
            DefaultLocaleUI = localeSettings.DefaultLocaleUI;
            CurrentLocale = localeSettings.DefaultLocale;
            CurrentLocaleUI = localeSettings.DefaultLocaleUI;
        }

        /// <summary>
        /// Duplicates are detected with List.Contains, which matches the same asset; two different
        /// assets with one culture name are both accepted.
        /// </summary>
        public void RegisterLocale(Glocale locale)
        {
            if (locales.Contains(locale))
            {
                throw new ArgumentException($"The given locale {locale.CultureName} was already added");
            }

            locales.Add(locale);
        }

        /// <summary>
        /// Refuses to remove a locale that is not registered or that is the current content or UI
        /// locale, so removal never takes away a locale currently in use.
        /// </summary>
        public void UnregisterLocale(Glocale locale)
        {
            if (!locales.Contains(locale))
            {
                throw new ArgumentException($"The given locale {locale.CultureName} cannot be removed: not found");
            }

            if (CurrentLocale == locale)
            {
                throw new ArgumentException($"The given locale {locale.CultureName} is the current locale, it cannot be removed");
            }

            if (CurrentLocaleUI == locale)
            {
                throw new ArgumentException($"The given locale {locale.CultureName} is the current UI locale, it cannot be removed");
            }
            
            locales.Remove(locale);
        }

        /// <summary>
        /// Checks that the locale is registered, then notifies handlers only when the value
        /// actually changes, so setting the current locale again does nothing. The UI locale is
        /// left as is but is sent along with it.
        /// </summary>
        public void SetLocale(Glocale locale)
        {
            if (!IsAvailable(locale))
            {
                throw new ArgumentOutOfRangeException($"The given locale ({locale.CultureName}) is not available in the current settings");
            }

            if (CurrentLocale != locale)
            {
                CurrentLocale = locale;
                NotifyLocaleHandlers();
            }
        }

        /// <summary>
        /// Name lookup is exact and case-sensitive on CultureName; the resolved Glocale goes
        /// through the Glocale overload, which repeats the availability check and decides whether
        /// to notify.
        /// </summary>
        public void SetLocale(string localeName)
        {
            if (!IsAvailable(localeName))
            {
                throw new ArgumentOutOfRangeException($"The given locale name ({localeName}) does not correspond to any existing locale");
            }

            SetLocale(GetLocale(localeName));
        }

        public void SetLocale(System.Globalization.CultureInfo cultureInfo)
        {
            if (!IsAvailable(cultureInfo))
            {
                throw new ArgumentOutOfRangeException($"The given culture info ({cultureInfo.Name}) does not correspond to any existing locale");
            }

            SetLocale(GetLocale(cultureInfo));
        }

        /// <summary>
        /// Mirrors SetLocale for the UI locale: same availability check, notification only on
        /// change, and the content locale sent unchanged alongside.
        /// </summary>
        public void SetLocaleUI(Glocale locale)
        {
            if (!IsAvailable(locale))
            {
                throw new ArgumentOutOfRangeException($"The given locale ({locale.CultureName}) is not available in the current settings");
            }

            if (CurrentLocaleUI != locale)
            {
                CurrentLocaleUI = locale;
                NotifyLocaleHandlers();
            }
        }

        public void SetLocaleUI(string localeName)
        {
            if (!IsAvailable(localeName))
            {
                throw new ArgumentOutOfRangeException($"The given locale ({localeName}) is not available in the current settings");
            }

            SetLocaleUI(GetLocale(localeName));
        }

        public void SetLocaleUI(System.Globalization.CultureInfo cultureInfo)
        {
            if (!IsAvailable(cultureInfo))
            {
                throw new ArgumentOutOfRangeException($"The given locale ({cultureInfo.Name}) is not available in the current settings");
            }

            SetLocaleUI(GetLocale(cultureInfo));
        }

        /// <summary>
        /// Only records the new default; the current locales stay as they are and no handler is
        /// notified.
        /// </summary>
        public void SetDefaultLocale(Glocale locale)
        {
            if (!IsAvailable(locale))
            {
                throw new ArgumentOutOfRangeException($"The given locale ({locale.CultureName}) is not available in the current settings");
            }
            
            DefaultLocale = locale;
        }

        public void SetDefaultLocale(string localeName)
        {
            if (!IsAvailable(localeName))
            {
                throw new ArgumentOutOfRangeException($"The given locale name ({localeName}) does not correspond to any existing locale");
            }

            SetDefaultLocale(GetLocale(localeName));
        }

        public void SetDefaultLocale(System.Globalization.CultureInfo cultureInfo)
        {
            if (!IsAvailable(cultureInfo))
            {
                throw new ArgumentOutOfRangeException($"The given culture info ({cultureInfo.Name}) does not correspond to any existing locale");
            }

            SetDefaultLocale(GetLocale(cultureInfo));
        }

        
        public void SetDefaultLocaleUI(Glocale locale)
        {
            if (!IsAvailable(locale))
            {
                throw new ArgumentOutOfRangeException($"The given locale ({locale.CultureName}) is not available in the current settings");
            }
            
            DefaultLocaleUI = locale;
        }

        public void SetDefaultLocaleUI(string localeName)
        {
            if (!IsAvailable(localeName))
            {
                throw new ArgumentOutOfRangeException($"The given locale name ({localeName}) does not correspond to any existing locale");
            }

            SetDefaultLocaleUI(GetLocale(localeName));
        }

        public void SetDefaultLocaleUI(System.Globalization.CultureInfo cultureInfo)
        {
            if (!IsAvailable(cultureInfo))
            {
                throw new ArgumentOutOfRangeException($"The given culture info ({cultureInfo.Name}) does not correspond to any existing locale");
            }

            SetDefaultLocaleUI(GetLocale(cultureInfo));
        }

        /// <summary>
        /// Rejects a handler already in the list, then inserts it by priority and, if both current
        /// locales exist, calls OnLocaleSet on it at once so a late handler catches up.
        /// </summary>
        public void RegisterLocaleHandler(ILocaleHandler localeHandler)
        {
            if (localeHandlers.Contains(localeHandler))
            {
                throw new ArgumentException($"Locale Handler '{localeHandler}' is already registered");
            }

            // This is ¡O(n) but it shouldn't matter since it should not happen very often
            int insertIndex = 0;
            // Advances past every handler whose priority is greater than or equal to the new one
            // and stops at the first lower one, so equal priorities keep registration order.
            // Example: with priorities [5, 0, 0], a new handler of 3 stops at i = 1 and lands at
            // index 1, giving [5, 3, 0, 0]; a new handler of 0 runs to the end and lands at index
            // 3.
            for (int i = 0; i < localeHandlers.Count; i++)
            {
                if (localeHandler.Priority() > localeHandlers[i].Priority())
                {
                    break;
                }

                insertIndex = i + 1;
            }

            localeHandlers.Insert(insertIndex, localeHandler);

            // If some locales were already set notify this handler
            if (Initialized)
            {
                localeHandler.OnLocaleSet(CurrentLocale, CurrentLocaleUI);
            }
        }

        public void UnregisterLocaleHandler(ILocaleHandler localeHandler)
        {
            if (!IsLocaleHandlerRegistered(localeHandler))
            {
                throw new ArgumentException($"Impossible to unregister locale handler '{localeHandler}' because it is not registered");
            }

            localeHandlers.Remove(localeHandler);
        }

        public bool IsLocaleHandlerRegistered(ILocaleHandler localeHandler)
        {
            return localeHandlers.Contains(localeHandler);
        }

        /// <summary>
        /// Handlers must not register or unregister handlers from inside OnLocaleSet, because
        /// changing the list during this foreach makes List enumeration throw
        /// InvalidOperationException.
        /// </summary>
        private void NotifyLocaleHandlers()
        {
            foreach (var localeHandler in localeHandlers)
            {
                localeHandler.OnLocaleSet(CurrentLocale, CurrentLocaleUI);
            }
        }

        /// <summary>
        /// Find returns the matching Glocale or null, and UnityEngine.Object's bool conversion
        /// turns that into found or not found.
        /// </summary>
        public bool IsAvailable(Glocale locale)
        {
            return locales.Find(l => l == locale);
        }

        /// <summary>
        /// True when GetLocale finds a registered Glocale with the same culture name.
        /// </summary>
        public bool IsAvailable(System.Globalization.CultureInfo cultureInfo)
        {
            return GetLocale(cultureInfo);
        }

        public bool IsAvailable(string localeName)
        {
            return GetLocale(localeName);
        }

        /// <summary>
        /// Matching uses cultureInfo.Name, so CultureInfo("fr-fr"), whose Name is "fr-FR", matches
        /// a Glocale whose cultureName is "fr-FR" but not one stored as "fr-fr" or the neutral
        /// "fr".
        /// </summary>
        public Glocale GetLocale(System.Globalization.CultureInfo cultureInfo)
        {
            return locales.Find(l => l.CultureName == cultureInfo.Name);
        }

        /// <summary>
        /// Exact ordinal string comparison; returns the first registered match, or null when none
        /// matches.
        /// </summary>
        public Glocale GetLocale(string localeName)
        {
            return locales.Find(l => l.CultureName == localeName);
        }
    }
}
