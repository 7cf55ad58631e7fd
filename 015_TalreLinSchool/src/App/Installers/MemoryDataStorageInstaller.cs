/*
 * Binds a new MemoryDataStorage as the IFullDataStorage with id "Profile", the same id
 * ProfileDataStorageInstaller gives its file-backed storage.
 */
using UnityEngine;
using VALROVIA.Persistence;
using Zenject;

namespace TalreLin.School.App.Installers
{
    public class MemoryDataStorageInstaller : Installer<MemoryDataStorageInstaller>
    {
        public override void InstallBindings()
        {
            Container
                .Bind<IFullDataStorage>()
                .WithId("Profile")
                .FromInstance(new MemoryDataStorage());
        }
    }
}
