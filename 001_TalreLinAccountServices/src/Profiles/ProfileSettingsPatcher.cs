/*
 * Fills in missing defaults on every profile when the container initializes: a random avatar from
 * the avatar bundle and the locale manager's default UI culture. Initialize starts one
 * fire-and-forget patch per profile. Each patch pushes the profile through a synchronized update
 * only if it changed something. Dispose cancels the shared token source, which aborts any update
 * still pending.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.Profiles.Views;
using Ralvania.Profiles.Synchronization;
using UnityEngine;
using Zenject;
using VALROVIA.Glocalization;
using Debug = UnityEngine.Debug;

namespace TalreLin.AccountServices.Profiles
{
    public class ProfileSettingsPatcher : IInitializable, System.IDisposable
    {
        private readonly ISyncProfileManager profileManager;
        private readonly ProfileAvatarBundle profileAvatarBundle;
        private readonly LocaleManager localeManager;

        public ProfileSettingsPatcher(ISyncProfileManager profileManager, ProfileAvatarBundle profileAvatarBundle, LocaleManager localeManager)
        {
            this.profileManager = profileManager;
            this.profileAvatarBundle = profileAvatarBundle;
            this.localeManager = localeManager;
        }

        public void Initialize()
        {
            Patch();
        }

        private void Patch()
        {
            foreach (var profile in profileManager)
            {
                // Run each patch in an individual task
                Patch(profile).Forget();
            }
        }

        private readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

        public async UniTask Patch(Ralvania.Profiles.IProfile profile, CancellationToken cancellationToken = default)
        {
            // The update stops when either the caller's token or Dispose cancels, whichever
            // happens first.
            var linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, cancellationTokenSource.Token);
            bool dirty = false;
            
            // Set any data the profile could be missing
            if (string.IsNullOrEmpty(profile.GetAvatar()))
            {
                profile.SetAvatar(profileAvatarBundle.GetRandomAvatar().name);
                dirty = true;
            }
            
            if (string.IsNullOrEmpty(profile.GetCultureName()))
            {
                profile.SetCulture(localeManager.DefaultLocaleUI);
                dirty = true;
            }

            // For example, a profile with an avatar but an empty culture name gets the default
            // culture and causes exactly one update, while a complete profile causes none.
            if (dirty)
            {
                Debug.Log($"===> Setting default values for profile {profile}");
                await profileManager.SynchronizedUpdate(profile, linkedTokenSource.Token);
            }
        }
        
        public void Dispose()
        {
            cancellationTokenSource.Cancel();
            cancellationTokenSource.Dispose();
        }
    }
}
