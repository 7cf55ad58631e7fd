/*
 * Keeps the localizers and localizable objects that must be updated when the UI locale changes,
 * plus hooks keyed by component type. Until Zenject calls Initialize, each registration and each
 * locale change only sets deferredInitialization. Initialize then updates everything once with the
 * stored UI locale. After that, a new registration is localized at once, and OnLocaleSet
 * re-localizes every registered item only when the UI locale differs from the stored one. The
 * plain locale is stored, but every update here uses localeUI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using Zenject;
using Object = System.Object;
using Component = UnityEngine.Component;

namespace VALROVIA.Glocalization
{
    [PublicAPI]
    public class LocalizerManager : ILocaleHandler, IInitializable, IPrioritizable
    {
        /// <summary>
        /// Keyed by the exact runtime component type: BeforeLocalize and AfterLocalize look up
        /// component.GetType(), so a hook registered for a base type is not called for derived
        /// components.
        /// </summary>
        private readonly Dictionary<Type, List<IComponentLocalizer>> componentLocalizerMap;
        private readonly List<ILocalizable> localizables;
        private readonly LocalizationManager localizationManager;
        private readonly List<ILocalizer> localizers;

        private Glocale locale;
        private Glocale localeUI;
        private bool initialized;
        private bool deferredInitialization;

        public int Priority => -10;

        public LocalizerManager(LocalizationManager localizationManager)
        {
            componentLocalizerMap = new Dictionary<Type, List<IComponentLocalizer>>();

            localizers = new List<ILocalizer>();
            localizables = new List<ILocalizable>();
            this.localizationManager = localizationManager;
        }

        public void Initialize()
        {
            // Runs once; later calls do nothing.
            if (!initialized) {
                initialized = true;

                // Example: Register and OnLocaleSet both called before this only set the flag.
                // Here both lists are updated with whatever localeUI holds at this point.
                if (deferredInitialization) {
                    UpdateLocalizers(localeUI);
                    UpdateLocalizables(localeUI);
                }
            }
        }

        public void Register(ILocalizer localizer)
        {
            // An ILocalizer that is also ILocalizable goes only into localizables and skips
            // Initialize() here. UpdateLocalizables later covers both roles.
            if (localizer is ILocalizable localizable) {
                Register(localizable);

                return;
            }
            
            // Fields are initialized before the localizer is listed or localized.
            localizer.Initialize();

            localizers.Add(localizer);

            if (!initialized) {
                deferredInitialization = true;
                
                return;
            }

            // Not forced, so a Localizer already holding localeUI returns early.
            UpdateLocalizer(localeUI, localizer);
        }

        public void Unregister(ILocalizer localizer)
        {
            if (localizer is ILocalizable localizable) {
                Unregister(localizable);

                return;
            }

            localizers.Remove(localizer);
        }

        public void Register(ILocalizable localizable)
        {
            localizables.Add(localizable);
            // The hierarchy is initialized even before the manager itself is initialized, so
            // deferred localization can run on it later.
            Initialize(localizable);
            
            if (!initialized) {
                deferredInitialization = true;
                return;
            }

            Localize(localeUI, localizable);
        }

        public void Unregister(ILocalizable localizable)
        {
            if(localizables.Contains(localizable))
                localizables.Remove(localizable);
        }

        public void Register(IComponentLocalizer localizer)
        {
            // The list for a type is created on first registration. The same hook can be added
            // twice and then runs twice, while one Unregister removes only one copy.
            if (!componentLocalizerMap.ContainsKey(localizer.ComponentType))
                componentLocalizerMap[localizer.ComponentType] = new List<IComponentLocalizer>();
            componentLocalizerMap[localizer.ComponentType].Add(localizer);
        }

        public void Unregister(IComponentLocalizer localizer)
        {
            if (!componentLocalizerMap.ContainsKey(localizer.ComponentType))
                return;

            List<IComponentLocalizer> componentLocalizers = componentLocalizerMap[localizer.ComponentType];

            if (!componentLocalizers.Contains(localizer))
                return;

            componentLocalizers.Remove(localizer);

            // An emptied list is dropped, so the map holds only types that still have hooks.
            if (componentLocalizers.Count == 0)
                componentLocalizerMap.Remove(localizer.ComponentType);
        }

        public void OnLocaleSet(Glocale locale, Glocale localeUI)
        {
            // Compared before storing: only a change of localeUI triggers updates, and a change of
            // locale alone does not.
            bool changed = this.localeUI != localeUI;
            
            this.locale = locale;
            this.localeUI = localeUI;
            
            // Before initialization, the values are only stored; Initialize applies them later.
            if (!initialized) {
                deferredInitialization = true;
                
                return;
            }

            if (!changed) 
                return;
            
            UpdateLocalizers(localeUI);
            UpdateLocalizables(localeUI);
        }

        public void UpdateLocalizers(Glocale locale, List<ILocalizer> localizers)
        {
            foreach (ILocalizer localizer in localizers) {
                UpdateLocalizer(locale, localizer);
            }
        }

        public void UpdateLocalizers(Glocale locale)
        {
            UpdateLocalizers(locale, localizers);
        }

        public void UpdateLocalizer(Glocale locale, ILocalizer localizer,bool force = false)
        {
            // Passing force through lets a caller bypass the same-locale check in
            // Localizer.Localize.
            localizer.Localize(locale, localizationManager,force);
        }

        public void UpdateLocalizables(Glocale locale)
        {
            // Each item has its fields localized here. If it is also an ILocalizer, its own
            // Localize then runs without force.
            foreach (var localizable in localizables) {
                Localize(locale, localizable);
                
                (localizable as ILocalizer)?.Localize(locale, localizationManager);
            }
        }
        
        /// <summary>
        /// The argument must not be null, because its LocalizedFields is read without a check.
        /// </summary>
        public void Initialize([NotNull] ILocalizable localizable)
        {
            foreach (var field in localizable.LocalizedFields)
                field.InitializeHierarchy(localizable, null);
        }

        public void Localize(ILocalizable localizable)
        {
            // Uses localeUI, not locale.
            Localize(localeUI, localizable);
        }
        
        public void Localize(Glocale locale, ILocalizable localizable)
        {
            foreach (var field in localizable.LocalizedFields) {
                // There are three cases per field. Custom values are localized recursively,
                // enumerable fields have each item localized recursively, and other fields receive
                // the object fetched by their type and key.
                if (field.LocalizableMode == LocalizableType.Custom) {
                    Localize(locale, field.LocalizableValue);
                    continue;
                }

                if (field.IsEnumerable) {
                    // Items are cast with as, so an item that is not an ILocalizable is passed on
                    // as null. A null collection makes the foreach throw a NullReferenceException.
                    var enumerable = field.GetValue() as IEnumerable;
                    
                    foreach (var localizableItem in enumerable)
                        Localize(locale, localizableItem as ILocalizable);
                    
                    continue;
                }

                field.SetValue(localizationManager.GetObject(field.FieldType, field.Key, locale));
            }
        }

        public object GetObject(Type type, string key, Glocale locale)
        {
            // Delegates directly to the LocalizationManager with the same arguments.
            return localizationManager.GetObject(type, key, locale);
        }

        public void BeforeLocalize(ILocalizer localizer, Component component)
        {
            Type type = component.GetType();
            
            if (!componentLocalizerMap.ContainsKey(type))
                return;
            
            // Hooks run in the order they were registered; AfterLocalize follows the same order.
            foreach (var localizerItem in componentLocalizerMap[type])
                localizerItem.BeforeLocalize(localizer, component);
        }

        public void AfterLocalize(ILocalizer localizer, Component component)
        {
            Type type = component.GetType();

            if (!componentLocalizerMap.ContainsKey(type))
                return;
            
            foreach (var localizerItem in componentLocalizerMap[type])
                localizerItem.AfterLocalize(localizer, component);
        }
    }
}
