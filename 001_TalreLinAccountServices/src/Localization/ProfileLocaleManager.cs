/*
 * Keeps the UI locale and the current profile's culture in step, in both directions. Initialize
 * applies the current profile at once and subscribes to profile selection and updates, which push
 * the profile's culture into LocaleManager. Locale changes reported through OnLocaleSet are
 * written back into the profile and synchronized. Dispose removes the same two handlers.
 */
using System;
using System.Linq;
using Ralvania.Profiles;
using Ralvania.Profiles.Synchronization;
using Zenject;
using VALROVIA.Glocalization;
using TalreLin.AccountServices.Profiles;

namespace TalreLin.AccountServices.Localization
{
    public class ProfileLocaleManager : ILocaleHandler, IInitializable, IDisposable
    {
        private readonly ISyncProfileManager profileManager;
        /// <summary>
        /// LazyInject resolves LocaleManager only on the first Value access.
        /// </summary>
        private readonly LazyInject<LocaleManager> localeManager;

        public ProfileLocaleManager(ISyncProfileManager profileManager, LazyInject<LocaleManager> localeManager) {
            this.profileManager = profileManager;
            this.localeManager = localeManager;
        }

        public void Initialize()
        {
            if (profileManager.Current != null)
            {
                RefreshProfileLocale(profileManager.Current);
            }

            profileManager.onSelected += RefreshProfileLocale;
            profileManager.onUpdated += RefreshProfileLocale;
        }

        public void Dispose()
        {
            profileManager.onSelected -= RefreshProfileLocale;
            profileManager.onUpdated -= RefreshProfileLocale;
        }

        public void OnLocaleSet(Glocale locale, Glocale localeUI)
        {
            var profile = profileManager.Current;
            if (profile == null) return;

            var culture = profile.GetCultureName();

            // Only a differing culture is written and synced, so setting a locale that already
            // matches the profile sends no update.
            if (culture != localeUI.CultureName)
            {
                profile.SetCulture(localeUI.CultureInfo);
                profileManager.SynchronizedUpdate(profile);
            }
        }

        void RefreshProfileLocale(IProfile profile)
        {
            // An available profile culture becomes the UI locale. Otherwise the profile is given
            // the current UI locale, converted to CultureInfo, without a synchronized update.
            if (localeManager.Value.AvailableLocales.Any(l => l.CultureName == profile.GetCultureName()))
            {
                localeManager.Value.SetLocaleUI(profile.GetCulture());
            }


            else profile.SetCulture((System.Globalization.CultureInfo)localeManager.Value.CurrentLocaleUI);
        }
    }
}
