/*
 * Exposes localized strings through static methods for code that can't take injected dependencies.
 * The container creates the single instance eagerly (NonLazy), and its constructor stores the
 * injected managers in static fields; until then IsReady is false.
 */
using VALROVIA.Glocalization;
using Zenject;

namespace TalreLin.AccountServices.Localization
{
    public class LegacyLocalizationManager
    {
        private static LocaleManager localeManager;
        private static LocalizationManager localizationManager;

        public LegacyLocalizationManager(LocaleManager localeManager, LocalizationManager localizationManager)
        {
            LegacyLocalizationManager.localeManager = localeManager;
            LegacyLocalizationManager.localizationManager = localizationManager;
        }

        public static bool IsReady => localeManager != null && localizationManager != null;

        public static string GetWithFallback(string key, string fallback)
        {
            // The fallback is returned before injection and, once ready, for a key with no text.
            if (!IsReady) return fallback;
            return Get(key) ?? fallback;
        }

        private static string Get(string key)
        {
            // Looks the key up in the current UI locale; a value that is not a string comes back
            // as null.
            return localizationManager.GetObject(key, localeManager.CurrentLocaleUI) as string;
        }

        /// <summary>
        /// Formats the text with args. A null or empty text returns the key itself, unformatted:
        /// Get("Missing.Key", 3) gives "Missing.Key". Unlike GetWithFallback, it doesn't check
        /// IsReady, so the managers must already be injected.
        /// </summary>
        public static string Get(string key, params object[] args)
        {
            var localizedValue = Get(key);
            if (!string.IsNullOrEmpty(localizedValue)) return string.Format(localizedValue, args);
            return key;
        }
    }

    public class LegacyLocalizationManagerInstaller : Installer<LegacyLocalizationManagerInstaller>
    {
        public override void InstallBindings()
        {
            Container.Bind<LegacyLocalizationManager>().ToSelf().AsSingle().NonLazy();
        }
    }

    public class LegacyLocalizationManagerMonoInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<LegacyLocalizationManager>().ToSelf().AsSingle().NonLazy();
        }
    }
}
