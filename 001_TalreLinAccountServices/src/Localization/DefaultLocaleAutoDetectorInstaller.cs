/*
 * Picks a startup locale from the device language and writes it into LocaleSettings as both the
 * default locale and the default UI locale, by setting two non-public fields through reflection;
 * no bindings are added to the container. GetCurrentCulture yields a culture name.
 * GetStartupLocale then looks that name up in LocaleSettings.Locales with looser and looser
 * matches, and makes a last try by the language enum's name.
 */
using VALROVIA.Glocalization;
using Zenject;

namespace TalreLin.AccountServices.Localization
{
    public class DefaultLocaleAutoDetectorInstaller : Installer<DefaultLocaleAutoDetectorInstaller>
    {
        private readonly LocaleSettings localeSettings;

        public DefaultLocaleAutoDetectorInstaller(LocaleSettings localeSettings)
        {
            this.localeSettings = localeSettings;
        }

        public override void InstallBindings()
        {
            var type = localeSettings.GetType();
            // Both fields are found by name. If LocaleSettings has no such non-public instance
            // field, GetField returns null and the SetValue call below throws. A null startup
            // locale is written as it is.
            var defaultLocaleUIField = type.GetField("defaultLocaleUI",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            var defaultLocaleField =
                type.GetField("defaultLocale", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            var startupLocale = GetStartupLocale();
            defaultLocaleUIField.SetValue(localeSettings, startupLocale);
            defaultLocaleField.SetValue(localeSettings, startupLocale);
        }

        private static string GetCurrentCultureNameFromSystemLanguage()
        {
            // Only French, Norwegian and Finnish are mapped; any other system language, Unknown
            // included, yields "en".
            var systemLanguage = UnityEngine.Application.systemLanguage;
            var culture = "en";
            switch (systemLanguage)
            {
                case UnityEngine.SystemLanguage.French: culture = "fr";
                    break;
                case UnityEngine.SystemLanguage.Norwegian: culture = "nb";
                    break;
                case UnityEngine.SystemLanguage.Finnish: culture = "fi";
                    break;
            }
            UnityEngine.Debug.Log("current system language " + culture);
            return culture;
        }

        private Glocale GetStartupLocale()
        {
            var cultureName = GetCurrentCulture();

            Glocale locale = System.Linq.Enumerable.FirstOrDefault(
                localeSettings.Locales, l => l.CultureName == cultureName);

            var systemLanguage = UnityEngine.Application.systemLanguage;
            UnityEngine.Debug.Log("Auto detected current culture " + cultureName);

            // The looser matches, traced for "pt-BR": the region is dropped to "pt" and matched
            // exactly, then any locale named "pt-" plus a region, such as "pt-PT", is taken. A
            // bare "fr" skips the first step and can match "fr-FR" in the second.
            if (locale == null)
            {
                if (cultureName.Contains("-"))
                {
                    cultureName = cultureName.Substring(0, cultureName.IndexOf("-"));
                    locale = System.Linq.Enumerable.FirstOrDefault(
                        localeSettings.Locales, l => l.CultureName == cultureName);
                }

                if (locale == null)
                {
                    locale = System.Linq.Enumerable.FirstOrDefault(
                        localeSettings.Locales, x => x.CultureName.StartsWith(cultureName + "-"));
                }
            }
            // With an Unknown system language no further try is made, so the result can be null.
            // Otherwise the last try compares CultureName with the enum's name, such as "French".
            if (locale != null || systemLanguage == UnityEngine.SystemLanguage.Unknown)
            {
                return locale;
            }

            UnityEngine.Debug.Log("Failed to retrieve locale for culture: " + cultureName + ", try with Language");

            return System.Linq.Enumerable.FirstOrDefault(
                localeSettings.Locales, l => l.CultureName == systemLanguage.ToString());

        }

        private static string GetCurrentCulture()
        {
            // Only in the editor is the .NET current culture used, unless it is the invariant
            // culture. Device builds always go through the system language mapping.
            if (UnityEngine.Application.isEditor)
            {
                if (System.Globalization.CultureInfo.CurrentCulture == System.Globalization.CultureInfo.InvariantCulture)
                {
                    return GetCurrentCultureNameFromSystemLanguage();
                }

                return System.Globalization.CultureInfo.CurrentCulture.ToString();
            }

            return GetCurrentCultureNameFromSystemLanguage();
        }
    }
}
