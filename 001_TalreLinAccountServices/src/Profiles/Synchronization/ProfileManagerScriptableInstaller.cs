/*
 * Registers the shared profile settings objects in the container and then hands the manager and
 * session-manager bindings to subclasses. InstallBindings is sealed, so these fixed bindings
 * always come before the two abstract hooks, and subclass bindings can depend on them.
 */
using TalreLin.AccountServices.Installers;
using TalreLin.AccountServices.Profiles.Controller;
using TalreLin.AccountServices.Profiles.Views;
using Cysharp.Threading.Tasks;
using Ralvania.Profiles;
using Ralvania.Profiles.Synchronization;
using UniRx;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.Profiles.Synchronization
{
    public abstract class ProfileManagerScriptableInstaller : StandaloneScriptableInstaller<ISyncProfileManager>
    {
        [SerializeField]
        [InjectOptional]
        private ProfileAvatarBundle profileAvatarBundle;

        [SerializeField]
        private ProfileImportSettings profileImportSettings;

        [SerializeField]
        private ProfileManagementController.Settings profileManagementControllerSettings;


        protected abstract void InstallProfileManager();


        protected abstract void InstallProfileSessionManager();


        public sealed override void InstallBindings()
        {
            // The serialized bundle is bound only when the container can't already resolve one, so
            // an existing binding wins over the serialized field.
            if (!Container.HasBinding<ProfileAvatarBundle>())
            {
                Container
                .BindInstance(profileAvatarBundle);
            }

            Container
                .BindInstance(profileImportSettings);
            Container
                .BindInterfacesAndSelfTo<ProfileSettingsPatcher>()
                .AsSingle();
            Container
                .BindInstance(profileManagementControllerSettings);

            // Runs after the settings bindings above, so subclass installers can rely on those
            // bindings being present.
            InstallProfileManager();
            InstallProfileSessionManager();
        }
    }
}
