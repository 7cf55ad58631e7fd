/*
 * Adds a Localizer through the Zenject instantiator and fills it with component, property and key
 * bindings before it runs. The GameObject is deactivated first so Unity holds back the new
 * component's Awake and OnEnable until the fields exist. Reflection then swaps in an empty
 * localizedFields list, and each tuple goes through AddField before the object is reactivated.
 */
using System.Collections.Generic;
using System.Reflection;
using VALROVIA.Glocalization;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Localization.Bridge
{
    public static class LocalizerPatcherUtility
    {
        static readonly FieldInfo localizedField = typeof(Localizer).GetField("localizedFields", BindingFlags.NonPublic | BindingFlags.Instance);

        public static Localizer InstantiateLocalizer(this IInstantiator instantiator, GameObject gameObject, params (Component component, string propertyName, string key)[] localizedFields)
        {
            gameObject.SetActive(false);

            var localizer = instantiator.InstantiateComponent<Localizer>(gameObject);
            localizedField.SetValue(localizer, new List<LocalizedComponentField>());

            foreach (var field in localizedFields)
            {
                var (component, propertyName, key) = field;
                localizer.AddField(component, propertyName, key);
            }
            
            gameObject.SetActive(true);

            return localizer;
        }
    }
}
