/*
 * A scene component that exposes the storage mode in the inspector and binds it. It then installs
 * the profile bindings and the progression analytics controller.
 */
using UnityEngine;
using Zenject;

namespace TalreLin.School.Profiles
{
    public class ProfileContextMonoInstaller : MonoInstaller
    {
        [SerializeField] private ProfileContextInstaller.StorageMode storageMode;

        public override void InstallBindings()
        {
            // This binding must come before Install, because the installer reads its optional
            // storageMode from it when it is created.
            Container.BindInstance(storageMode);

            ProfileContextInstaller.Install(Container);

            Container.BindInterfacesAndSelfTo<ProfileProgressionAnalyticsController>().AsSingle();
        }
    }
}
