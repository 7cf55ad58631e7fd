using System.Collections.Generic;
using UnityEngine;

namespace VALROVIA.Glocalization
{
    /// <summary>
    /// A module containing localized objects.
    /// </summary>
    [CreateAssetMenu(fileName = "LocalizationModule", menuName = "TalreLin/Glocalization/Crate LocalizationModule", order = 2)]
    public class LocalizationModule : ScriptableObject
    {
        /// <summary>
        /// Gets the entries of this localization module.
        /// </summary>
        public IEnumerable<LocalizationBundleEntry> LocalizationBundleEntries => localizationBundleEntries;

        /// <summary>
        /// Entries to the localization bundles.
        /// </summary>
        [SerializeField]
        private List<LocalizationBundleEntry> localizationBundleEntries;

        /// <summary>
        /// Gets the name of this localization module.
        /// </summary>
        /// <param name="locale">The locale to get the localization module from</param>
        public static implicit operator string(LocalizationModule locale)
        {
            // The conversion ignores the module and always yields the same empty string.
            return "";
        }
    }
}
