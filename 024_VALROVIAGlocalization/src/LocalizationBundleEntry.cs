using System;
using System.IO;
using UnityEngine;

namespace VALROVIA.Glocalization
{
    /// <summary>
    /// Serializable so the entries can be edited and stored inside a LocalizationModule asset.
    /// </summary>
    [Serializable]
    public class LocalizationBundleEntry
    {
        /// <summary>
        /// The localization bundle mode.
        /// </summary>
        [SerializeField]
        private LocalizationBundleMode localizationBundleMode;
        
        /// <summary>
        /// The localization bundle path.
        /// </summary>
        [SerializeField]
        private string localizationBundlePath;
        
        /// <summary>
        /// The name of the type of object stored in the localization bundle.
        /// </summary>
        [SerializeField]
        private string localizationTypeName;

        /// <summary>
        /// Resource path, in case the bundle mode is 'Standard'
        /// </summary>
        public string LocalizationBundleResourcePath
        {
            get
            {
                string bundlePath = LocalizationBundlePath;
                // The path must contain "/Resources/". The part after it, without its extension,
                // is the Resources load path, e.g. "Assets/Game/Resources/Text/en.json" becomes
                // "Text/en".
                return bundlePath.Substring(bundlePath.IndexOf("/Resources/") + "/Resources/".Length).Replace(System.IO.Path.GetExtension(bundlePath), "");
            }
        }
        
        /// <summary>
        /// The loaded bundle object is runtime state only and is not written into the serialized
        /// asset.
        /// </summary>
        [NonSerialized]
        private UnityEngine.Object localizationBundle;
        public string externalLocalizationBundleFormat;
        
        /// <summary>
        /// Gets the localization bundle mode.
        /// </summary>
        public LocalizationBundleMode LocalizationBundleMode => localizationBundleMode;

        /// <summary>
        /// Gets the path to the localization bundle.
        /// </summary>
        public string LocalizationBundlePath => localizationBundlePath;

        /// <summary>
        ///  Gets the name of the type of object stored in the localization bundle.
        /// </summary>
        public string LocalizationTypeName => localizationTypeName;

        /// <summary>
        /// Gets the type of object stored in the localization bundle.
        /// </summary>
        public Type LocalizationType => Type.GetType(localizationTypeName);

        /// <summary>
        /// The localization bundle.
        /// </summary>
        public UnityEngine.Object LocalizationBundle { get => localizationBundle; set => localizationBundle = value; }
    }
}
