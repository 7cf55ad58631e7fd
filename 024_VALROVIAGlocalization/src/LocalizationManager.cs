using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using VALROVIA.Glocalization;

namespace VALROVIA.Glocalization
{
    /// <summary>
    /// Manages the loading of localization objects bundles.
    /// </summary>
    public class LocalizationManager : ILocaleHandler, Zenject.IInitializable
    {
        /// <summary>
        /// The loaded locales.
        /// </summary>
        private readonly List<Glocale> loadedLocales = new List<Glocale>();

        /// <summary>
        /// The list of supported localization types.
        /// </summary>
        private readonly List<Type> supportedLocalizationTypes =  new List<Type>();

        /// <summary>
        /// Map of the registered localization managers.
        /// </summary>
        private readonly Dictionary<Type, ILocalizationTypeManager> localizationTypeManagerMap = new Dictionary<Type, ILocalizationTypeManager>();

        /// <summary>
        /// The mapped 'Add' method of each localization type manager.
        /// </summary>
        private readonly Dictionary<Type, MethodInfo> localizationTypeManagerAddBundleMap =
            new Dictionary<Type, MethodInfo>();

        /// <summary>
        /// The mapped 'Remove' method of each localization type manager.
        /// </summary>
        private readonly Dictionary<Type, MethodInfo> localizationTypeManagerRemoveBundleMap =
            new Dictionary<Type, MethodInfo>();

        /// <summary>
        /// The available localization type managers.
        /// </summary>
        private readonly List<ILocalizationTypeManager> localizationTypeManagers = new List<ILocalizationTypeManager>();

        /// <summary>
        /// Current locale.
        /// </summary>
        private Glocale locale;
        
        /// <summary>
        /// Current UI locale.
        /// </summary>
        private Glocale localeUI;

        /// <summary>
        /// The localization module manager, able to retrieve locale loaded modules.
        /// </summary>
        private readonly LocalizationModuleManager localizationModuleManager;

        /// <summary>
        /// Gets the type dependent localization manager.
        /// </summary>
        /// <typeparam name="T">The type of the localized object</typeparam>
        /// <returns>The type dependent localization manager</returns>
        public ILocalizationTypeManager<T> GetLocalizationManager<T>()
        {
            ILocalizationTypeManager<T> localizationTypeManager = null;

            if (localizationTypeManagerMap.ContainsKey(typeof(T)))
            {
                // The "as" cast yields null if the manager stored for T does not implement the
                // generic interface for T.
                localizationTypeManager = localizationTypeManagerMap[typeof(T)] as ILocalizationTypeManager<T>;
            }
            else
            {
                Debug.Log(typeof(T).Name + " localization is not supported");
            }

            return localizationTypeManager;
        }

        /// <inheritdoc />
        public LocaleManagementPolicy LocaleManagementPolicy { get; set; }

        /// <summary>
        /// Gets the supported localization types.
        /// </summary>
        public IEnumerable<Type> SupportedLocalizationTypes => supportedLocalizationTypes;
        
        /// <summary>
        /// Indicates if the localization manager has been initialized.
        /// </summary>
        private bool Initialized => locale != null;

        /// <summary>
        /// Indicates if the object has been initialized.
        /// </summary>
        private bool initialized;
        
        /// <summary>
        /// Indicates if the initialization has been deferred.
        /// </summary>
        private bool deferredInitialization;

        /// <inheritdoc />
        public void Initialize()
        {
            // Load runs only once both Zenject initialization and a locale have arrived, whichever
            // comes second.
            if (!initialized)
            {
                initialized = true;
                if (deferredInitialization)
                {
                    Load();    
                }
            }
        }

        /// <inheritdoc />
        public void OnLocaleSet(Glocale locale, Glocale localeUI)
        {
            this.locale = locale;
            this.localeUI = localeUI;

            // If a locale arrives before Initialize, it is stored and loading waits for
            // Initialize.
            if (!initialized)
            {
                deferredInitialization = true;
                return;
            }

            Load();
        }
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="localizationModuleManager">The localization module manager the localization manager is using</param>
        /// <param name="localeSettings">The locale settings</param>
        /// <param name="localizationTypeManagers">The registered localization type managers</param>
        public LocalizationManager(
            LocalizationModuleManager localizationModuleManager, 
            LocaleSettings localeSettings,
            IEnumerable<ILocalizationTypeManager> localizationTypeManagers)
        {
            // The policy is only an initial value; the setter can change it, and the change takes
            // effect on the next Load.
            LocaleManagementPolicy = localeSettings.LocaleManagementPolicy;
            this.localizationModuleManager = localizationModuleManager;

            foreach (ILocalizationTypeManager localizationTypeManager in localizationTypeManagers)
            {
                RegisterLocalizationManagerNonGeneric(localizationTypeManager);
            }
        }

        /// <summary>
        /// Retrieves a localization type manager.<see cref="ILocalizationTypeManager{T}"/>
        /// </summary>
        /// <param name="type">The type used to retrieve the localization manager</param>
        /// <returns>The localization type manager.<see cref="ILocalizationTypeManager"/></returns>
        private ILocalizationTypeManager GetLocalizationManager(Type type)
        {
            ILocalizationTypeManager localizationTypeManager = null;

            if (localizationTypeManagerMap.ContainsKey(type))
            {
                localizationTypeManager = localizationTypeManagerMap[type];
            }
            else
            {
                Debug.Log(type.Name + " localization is not supported");
            }

            return localizationTypeManager;
        }
        
        /// <summary>
        /// Registers a new localization manager. By doing so, the localization manager will be able to
        /// return and load localizations of certain type.
        /// </summary>
        /// <param name="localizationManager">The localization manager</param>
        /// <typeparam name="T">The localization managers type</typeparam>
        public void RegisterLocalizationManager<T>(ILocalizationTypeManager<T> localizationManager)
        {
            RegisterLocalizationManagerNonGeneric(localizationManager);
        }
        
        /// <summary>
        /// Registers a new localization manager. By doing so, the localization manager will be able to
        /// return and load localizations of certain type.<see cref="RegisterLocalizationManager{T}"/>.
        /// This method is mainly used during the construction of the LocalizationManager.
        /// </summary>
        /// <param name="localizationManager">The localization manager</param>
        public void RegisterLocalizationManagerNonGeneric(ILocalizationTypeManager localizationManager)
        {
            // A second manager for an already registered type only logs an error and is not
            // stored. Checking first also keeps the dictionary Add calls from throwing on a
            // duplicate key.
            if (supportedLocalizationTypes.All(type => type != localizationManager.LocalizationType))
            {
                localizationTypeManagerMap.Add(localizationManager.LocalizationType, localizationManager);
                // Each manager's runtime type needs exactly one public method named "Add" and one
                // named "Remove", each taking (bundle, locale). GetMethod by name throws if the
                // name is overloaded and returns null if it is absent.
                localizationTypeManagerAddBundleMap.Add(localizationManager.LocalizationType, localizationManager.GetType().GetMethod("Add"));
                localizationTypeManagerRemoveBundleMap.Add(localizationManager.LocalizationType, localizationManager.GetType().GetMethod("Remove"));
                localizationTypeManagers.Add(localizationManager);
                supportedLocalizationTypes.Add(localizationManager.LocalizationType);

                // A manager registered after a locale was set is brought up to date at once.
                // Constructor registrations happen before any locale, so they are not notified
                // here.
                if (Initialized)
                {
                    localizationManager.OnLocaleSet(locale, localeUI);
                }
            }
            else
            {
                Debug.LogError("The localization type " + localizationManager.LocalizationType.Name + " was already registered by manager " + localizationManager.LocalizationType.Name);
            }
        }

        /// <summary>
        /// Determines if the locale is loaded.
        /// </summary>
        /// <param name="locale">The locale</param>
        /// <returns>Indicated if the locale is loaded</returns>
        public bool IsLocaleLoaded(Glocale locale)
        {
            return loadedLocales.Contains(locale);
        }

        /// <summary>
        /// Loads the localization model depending on the current locale management policy.<see cref="LocaleManagementPolicy"/>
        /// </summary>
        public void Load()
        {
            if (LocaleManagementPolicy == LocaleManagementPolicy.Manual)
            {
                // Under Manual, locales loaded earlier are never unloaded here; only a missing
                // localeUI is added.
                if (!loadedLocales.Contains(localeUI))
                {
                    LoadLocalizations(localeUI);
                }
            }
            else if(LocaleManagementPolicy == LocaleManagementPolicy.AutoCascade || LocaleManagementPolicy == LocaleManagementPolicy.ManualCascade)
            {
                List<Glocale> neededLocales = new List<Glocale>{localeUI};
                // The loop relies on Unity's implicit bool on Object, so it stops at a null or
                // destroyed BaseLocale. The list runs from the UI locale outward, e.g. fr-CA, then
                // fr, then en when each names the next as its base.
                for (Glocale l = localeUI.BaseLocale; l; l = l.BaseLocale)
                {
                    neededLocales.Add(l);
                }

                if (LocaleManagementPolicy == LocaleManagementPolicy.AutoCascade)
                {
                    // ToList takes a snapshot first. UnloadLocalizations removes from
                    // loadedLocales, so enumerating the live query while unloading would throw for
                    // a modified collection.
                    var localesToUnload = loadedLocales.Where(l => !neededLocales.Contains(l)).ToList();

                    // Unloading runs before loading, so type managers drop stale bundles before
                    // the new chain's bundles are added.
                    localesToUnload.ForEach(UnloadLocalizations);
                }

                // This is also snapshotted, because LoadLocalizations appends to loadedLocales
                // while the list is walked.
                var localesToLoad = neededLocales.Where(l => !loadedLocales.Contains(l)).ToList();
                
                localesToLoad.ForEach(LoadLocalizations);
            }

            // Type managers are notified on every Load, even when no locale had to be loaded.
            // Under Manual only localeUI is loaded, while the managers still receive both locale
            // and localeUI.
            localizationTypeManagers.ForEach(m => m.OnLocaleSet(locale, localeUI));
        }
        
        /// <summary>
        /// Loads the localization bundles of a certain locale. The locale is added to the collection of loaded locales.
        /// </summary>
        /// <param name="locale">The locale</param>
        public void LoadLocalizations(Glocale locale)
        {
            var localizationBundles = localizationModuleManager.LoadLocalizationModules(locale);
            int loadedLocalizationBundles = 0;
            foreach (var bundle in localizationBundles)
            {
                if (localizationTypeManagerAddBundleMap.ContainsKey(bundle.LocalizationType))
                {
                    // Use reflection in order avoid computational expensive type casting and the necessity of localization type acceptors
                    localizationTypeManagerAddBundleMap[bundle.LocalizationType]
                        .Invoke(GetLocalizationManager(bundle.LocalizationType), new object[]{bundle, locale});    
                    ++loadedLocalizationBundles;
                }
                else
                {
                    Debug.LogError("The localization type '" + bundle.LocalizationType.Name + "' is not supported, consider registering the corresponding localization type manager");
                }
            }
            // The locale is marked loaded even when some bundles had no registered manager or the
            // locale had no bundles at all. It is therefore not retried on the next Load.
            loadedLocales.Add(locale);
        }

        /// <summary>
        /// Unloads the loaded localizations for a certain locale.
        /// </summary>
        /// <param name="locale">The locale</param>
        public void UnloadLocalizations(Glocale locale)
        {
            if (loadedLocales.Contains(locale))
            {
                // The locale's modules are fetched again so the same bundles that were added can
                // be passed to Remove.
                var localizationBundles = localizationModuleManager.LoadLocalizationModules(locale);
                foreach (var bundle in localizationBundles)
                {
                    if (localizationTypeManagerRemoveBundleMap.ContainsKey(bundle.LocalizationType))
                    {
                        localizationTypeManagerRemoveBundleMap[bundle.LocalizationType]
                            .Invoke(GetLocalizationManager(bundle.LocalizationType), new object[]{bundle, locale});
                    }
                    else
                    {
                        Debug.LogError("The localization type '" + bundle.LocalizationType.Name + "' is not supported, consider registering the corresponding localization type manager");
                    }
                }

                loadedLocales.Remove(locale);   
            }
            else
            {
                // Unloading a locale that is not loaded only logs an error; no manager is called.
                Debug.LogError("Impossible to unload locale '" + locale.CultureName + "' because it is not loaded");
            }
        }

        /// <summary>
        /// Indicates if the specified localization key exists in the provided locale. If do, the key
        /// refers to a localized object that can be retrieved with <see cref="Get{T}(string, Glocale)"/>.
        /// </summary>
        /// <param name="key">The localization key</param>
        /// <param name="locale">The locale the key will be determined to exist</param>
        /// <returns>Indicates if the key refers to a localization object in the provided locale</returns>
        public bool ContainsKey(string key, Glocale locale)
        {
            bool contains = false;

            // Managers are asked in registration order, and the first that knows the key ends the
            // search.
            foreach (var localizationManager in localizationTypeManagers)
            {
                if(localizationManager.ContainsKey(key, locale))
                {
                    contains = true;
                    break;
                }
            }

            return contains;
        }

        /// <summary>
        /// Retrieves a localized object, 
        /// </summary>
        /// <param name="key">The localization key referring to a localized object. The key can be
        /// determined to exist in a certain locale with <see cref="ContainsKey(string, Glocale)"/>.</param>
        /// <typeparam name="T">The type of the localization object.</typeparam>
        /// <returns>The localized object or <c>null</c> if not found.</returns>
        public T Get<T>(string key)
        {
            ILocalizationTypeManager<T> localizationTypeManager = GetLocalizationManager<T>();

            if(localizationTypeManager != null)
            {
                return localizationTypeManager.Get(key);
            }

            return default(T);
        }

        /// <summary>
        /// Retrieves a localized object, for the given locale.
        /// </summary>
        public T Get<T>(string key, Glocale locale)
        {
            ILocalizationTypeManager<T> localizationTypeManager = GetLocalizationManager<T>();

            if(localizationTypeManager != null)
            {
                return localizationTypeManager.Get(key, locale);
            }

            return default(T);
        }

        /// <summary>
        /// Retrieves a localized object by type.
        /// </summary>
        /// <param name="type">The type of the localized object</param>
        /// <param name="key">The localization key</param>
        /// <param name="locale">The locale to retrieve the localized object depending on</param>
        /// <returns>The localized object</returns>
        public object GetObject(Type type, string key, Glocale locale)
        {
            ILocalizationTypeManager localizationTypeManager = GetLocalizationManager(type);
            object localizedObject = null;

            if(localizationTypeManager != null)
            {
                localizedObject = localizationTypeManager.GetObject(key, locale);
            }
            else
            {
                Debug.Log(type.Name + " localization is not supported");
            }

            return localizedObject;
        }

        /// <summary>
        /// Retrieves a localized object by searching its corresponding localization key in the list of supported
        /// localization type managers.
        /// </summary>
        /// <param name="key">The key</param>
        /// <param name="locale">The locale to retrieve the localization object from</param>
        public object GetObject(string key, Glocale locale)
        {
            object localizedObject = null;

            foreach (var localizationManager in localizationTypeManagers)
            {
                // When several types share a key, the manager registered first supplies the
                // object. A null result is also logged below as not found.
                if (localizationManager.ContainsKey(key, locale))
                {
                    localizedObject = localizationManager.GetObject(key, locale);
                    break;
                }
            }

            if (localizedObject == null)
            {
                Debug.Log("Key " + key + " not found in locale " + (string)locale);
            }

            return localizedObject;
        }

        /// <summary>
        /// Gets the available keys in a given locale
        /// </summary>
        /// <param name="locale">The locale</param>
        /// <returns>The keys</returns>
        public IEnumerable<string> GetKeys(Glocale locale)
        {
            // This is lazy, so managers are queried only as the caller enumerates. A key present
            // in several types is yielded once per type.
            foreach (var localizationManager in localizationTypeManagers)
            {
                foreach (var key in localizationManager.GetKeys(locale))
                {
                    yield return key;
                }
            }
        }

        /// <summary>
        /// Gets the available keys for a given type of localization object in a given locale.
        /// </summary>
        /// <param name="locale">The locale</param>
        /// <typeparam name="T">The type of localization object</typeparam>
        /// <returns>The keys</returns>
        public IEnumerable<string> GetKeys<T>(Glocale locale)
        {
            ILocalizationTypeManager<T> localizationTypeManager = GetLocalizationManager<T>();

            if (localizationTypeManager != null)
            {
                return localizationTypeManager.GetKeys(locale);
            }

            // An unsupported type gives an empty sequence rather than null, so callers can always
            // enumerate the result.
            return new List<string>();
        }

        /// <summary>
        /// Gets the available keys for a given type of localization object in a given locale.
        /// </summary>
        /// <param name="locale">The locale</param>
        /// <param name="type">The type of localization object</param>
        /// <returns>The keys</returns>
        public IEnumerable<string> GetKeys(Glocale locale, Type type)
        {
            ILocalizationTypeManager localizationTypeManager = GetLocalizationManager(type);
            if (localizationTypeManager != null)
            {
                return localizationTypeManager.GetKeys(locale);
            }

            return new List<string>();
        }
    }
}
