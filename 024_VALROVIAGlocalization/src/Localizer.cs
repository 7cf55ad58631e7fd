/*
 * A component that holds a list of fields on components of its own GameObject and writes localized
 * values into them. While enabled it is registered with an injected LocalizerManager, which
 * initializes it and calls Localize with the current UI locale. Localize skips the work when the
 * locale is unchanged unless forced. It calls each ILocalizerCallbackReceiver on the GameObject
 * before and after the fields are written. Each field is either handed back to the manager as a
 * nested localizable (Custom mode) or filled with the object the LocalizationManager returns for
 * the field's type and key.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;
using Zenject;

namespace VALROVIA.Glocalization
{
    [PublicAPI]
    public class Localizer : MonoBehaviour, ILocalizer
    {
        /// <summary>
        /// Set by injection or by Initialize(LocalizerManager). OnEnable uses it without a check,
        /// so it must be set before the component is enabled.
        /// </summary>
        [Inject]
        private LocalizerManager localizerManager;

        /// <summary>
        /// Data serialized under the name localizableFields still loads into this list.
        /// </summary>
        [FormerlySerializedAs("localizableFields")]
        [SerializeField]
        protected List<LocalizedComponentField> localizedFields;

        [SerializeField]
        protected Glocale locale;

        /// <summary>
        /// Collected once in Awake, so receivers added to the GameObject later are never called.
        /// Before Awake it is null, and Localize then treats the count as zero.
        /// </summary>
        private ILocalizerCallbackReceiver[] receivers;

        public Glocale Locale
        {
            get
            {
                return locale;
            }
            set
            {
                locale = value;
            }
        }

        public IEnumerable<LocalizedComponentField> LocalizedFields
        {
            get
            {
                return localizedFields;
            }
        }

        public virtual void Awake()
        {
            receivers = GetComponents<ILocalizerCallbackReceiver>();
        }

        public virtual void OnEnable()
        {
            localizerManager.Register(this);
        }

        public virtual void OnDisable()
        {
            localizerManager?.Unregister(this);
        }

        public LocalizedComponentField GetField(int index)
        {
            return localizedFields[index];
        }

        public void AddField(Component component, string fieldName)
        {
            // Only components on this same GameObject are accepted; any other component is logged
            // and not added.
            if (component.gameObject != gameObject)
                Debug.LogError("The component " + component.GetType().Name + " is not contained by the same game object " + gameObject.name + " as Localizable component");
            else
            {
                var alias = new LocalizedComponentField(component, fieldName);
                // A new field is initialized before it enters the list, because Initialize() only
                // covers fields already present when it runs.
                alias.Initialize();
                localizedFields.Add(alias);
            }
        }
        
        public void AddField(Component component, string fieldName, string key)
        {
            if (component.gameObject != gameObject)
                Debug.LogError("The component " + component.GetType().Name + " is not contained by the same game object " + gameObject.name + " as Localizable component");
            else
            {
                var alias = new LocalizedComponentField(component, fieldName, key);
                alias.Initialize();
                localizedFields.Add(alias);
            }
        }

        public void RemoveField(Component component, string fieldName)
        {
            // Matches on both the container reference and the field name, and removes only the
            // first match.
            localizedFields.Remove(localizedFields.Find(field => field.Container == component && field.Name == fieldName));
        }

        public virtual void Initialize(LocalizerManager localizerManager)
        {
            this.localizerManager = localizerManager;
            Initialize();
        }
        
        public virtual void Initialize()
        {
            foreach (var field in localizedFields) {
                field.Initialize();
            }
        }

        public virtual void Localize(Glocale locale, LocalizationManager localizationManager, bool force = false)
        {
            // Example: called with the locale it already holds and force false, it returns before
            // any receiver or field is touched.
            if (Locale == locale && !force)
                return;
            
            // The locale is stored before the callbacks, so a repeated call with this locale is
            // skipped.
            this.locale = locale;

            for (int i = 0, iMax = receivers?.Length ?? 0; i < iMax; i++)
                receivers[i].OnBeforeLocalize(locale, this, localizationManager);

            foreach (var field in localizedFields) {
                // A Custom field is not assigned. Its value is localized by the manager as a
                // nested ILocalizable, using this call's locale.
                if (field.LocalizableMode == LocalizableType.Custom) {
                    localizerManager.Localize(locale, field.LocalizableValue);
                    continue;
                }

                field.SetValue(localizationManager.GetObject(field.FieldType, field.Key, locale));
            }

            for (int i = 0, iMax = receivers?.Length ?? 0; i < iMax; i++) 
                receivers[i].OnAfterLocalize(locale,this,localizationManager);
        }

        public void Localize(ILocalizable localizable)
        {
            // Uses this localizer's stored locale, which can differ from the manager's current UI
            // locale.
            Localize(locale, localizable);
        }

        public void Localize(Glocale locale, ILocalizable localizable)
        {
            // The object's field hierarchy is initialized first, so this also works on objects
            // that were never registered with the manager.
            localizerManager.Initialize(localizable);
            localizerManager.Localize(locale, localizable);
        }
    }
}
