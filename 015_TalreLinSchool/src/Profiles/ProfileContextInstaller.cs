/*
 * Registers the per-profile services in a Zenject container. Session bindings go in first, then
 * one storage backend, then touch raycasting, the progression and status managers, hub info, the
 * sticker managers, the profile context, activity reports and the reset-progression command. Each
 * class binding is AsSingle, so one instance is shared per container. The profile context is bound
 * NonLazy, so it is created when the container starts rather than when first requested.
 */
using TalreLin.AccountServices.Profiles.Installers;
using TalreLin.School.App.Installers;
using TalreLin.School.Core.Progression;
using TalreLin.School.Hub;
using TalreLin.School.Reports;
using TalreLin.School.Stickers.Installers;
using TalreLin.School.Utilities.Touchables;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Profiles
{
    public class ProfileContextInstaller : Installer<ProfileContextInstaller>
    {
        public enum StorageMode
        {
            Memory,
            Disk
        }

        /// <summary>
        /// Optional injection: if no StorageMode is bound in the container, the field keeps its
        /// Disk default. ProfileContextMonoInstaller binds one from the inspector.
        /// </summary>
        [InjectOptional] private readonly StorageMode storageMode = StorageMode.Disk;

        public override void InstallBindings()
        {
            Debug.Log("Installing profile context");
            ProfileSessionInstaller.Install(Container);

            // Exactly one storage installer runs. Disk installs ProfileDataStorageInstaller, and
            // any other value, which here can only be Memory, installs the in-memory one.
            if (storageMode == StorageMode.Disk)
            {
                ProfileDataStorageInstaller.Install(Container);
            }
            else
            {
                MemoryDataStorageInstaller.Install(Container);
            }

            Container.BindInterfacesAndSelfTo<TouchableRaycasterManager>().AsSingle();

            Container.BindInterfacesAndSelfTo<ProgressionStatusManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<StatusManager>().AsSingle();
            Container.Bind<HubManagerInfo>().AsSingle();

            StickerManagerInstaller.Install(Container);
            StickerPackManagerInstaller.Install(Container);

            // NonLazy forces creation at container start even though nothing shown here requests
            // ProfileContext.
            Container.BindInterfacesAndSelfTo<ProfileContext>().AsSingle().NonLazy();
            ActivityReportInstaller.Install(Container);
            Container.BindInterfacesAndSelfTo<Commands.ResetProgressionCommand>().AsSingle();
        }
    }
}
