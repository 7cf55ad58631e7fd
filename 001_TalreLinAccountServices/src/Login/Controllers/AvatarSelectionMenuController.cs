/*
 * Randomly picks an avatar for the current profile when the screen plays and shows that profile in
 * the profile editor. When the editor validates, the chosen avatar is checked against the profile
 * and synchronized through the profile manager, and then the screen completes. Start subscribes
 * the validation handler and OnDestroy removes it.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.Login.Views;
using TalreLin.AccountServices.Profiles;
using TalreLin.AccountServices.Profiles.Views;
using Ralvania.Profiles.Synchronization;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.Login.Controllers
{
    public class AvatarSelectionMenuController : ScreenController<AvatarSelectionMenuView>
    {
        [Inject]
        private ISyncProfileManager profileManager;

        [Inject]
        private ProfileAvatarBundle profileAvatarBundle;

        public override async UniTask Play(CancellationToken cancellationToken = default)
        {
            Screen.Refresh();

            var profile = profileManager.Current;
            // The random avatar is stored on the profile before the view data is built, so the
            // editor opens with an avatar already chosen.
            profile.SetAvatar(profileAvatarBundle.GetRandomAvatar().name);
            Screen.ProfileEditorView.Profile = profile.ToViewData(profileAvatarBundle);

            await base.Play(cancellationToken);
        }

        private void Start()
        {
            Screen.ProfileEditorView.onValidate += OnAvatarSelectionValidate;
        }

        private void OnDestroy()
        {
            Screen.ProfileEditorView.onValidate -= OnAvatarSelectionValidate;
        }

        private void OnAvatarSelectionValidate(IProfileView view)
        {
            // The event handler returns void, so the async work is started with Forget and is not
            // awaited.
            OnAvatarSelectionValidateAsync(view).Forget();
        }

        private async UniTaskVoid OnAvatarSelectionValidateAsync(IProfileView view)
        {
            var profileViewData = view.Profile;

            // If no profile matches the view's id, the current profile is used.
            var profile = profileManager.Get(view.Profile.id) ?? profileManager.Current;
            // If the view has no avatar but the profile has a name, the avatar is looked up by
            // that name in the bundle.
            if (profileViewData.avatar == null && !string.IsNullOrEmpty(profile.GetAvatar()))
            {
                Debug.Log($"Setting random avatar. profile {profile}, profileViewData.avatar {profileViewData.avatar?.name}");
                profileViewData.avatar = profileAvatarBundle.GetAvatar(profile.GetAvatar());
            }

            // If both are empty, a random avatar is used so that the avatar name read below can be
            // set.
            if (profileViewData.avatar == null && string.IsNullOrEmpty(profile.GetAvatar()))
            {
                Debug.LogException(new System.InvalidOperationException($"BugFix: empty avatar selected {profile}"));
                profileViewData.avatar = profileAvatarBundle.GetRandomAvatar();
            }

            profile.SetAvatar(view.Profile.avatar.name);
            // The name set locally is kept so it can be restored if synchronization returns a
            // profile whose avatar is empty or missing from the bundle.
            var localAvatar = profile.GetAvatar();

            profile = await profileManager.SynchronizedUpdate(profile);
            if (string.IsNullOrEmpty(profile.GetAvatar()) || profileAvatarBundle.GetAvatar(profile.GetAvatar()) == null)
            {
                Debug.LogException(new System.InvalidOperationException($"====> Avatar selected, profile {profile}, avatar should not be null"));
                profile.SetAvatar(localAvatar);

                // The restored profile becomes the current profile and is saved through the local
                // Update, not synchronized again.
                profileManager.Current = profile;
                profileManager.Update(profile);
            }

            Complete();
        }
    }
}
