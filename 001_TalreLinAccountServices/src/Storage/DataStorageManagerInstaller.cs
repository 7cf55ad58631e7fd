/*
 * Binds DataStorageManager as a single instance under its own type and all its interfaces, passing
 * in the given settings.
 */
using Zenject;

namespace TalreLin.AccountServices.Storage
{
    public class DataStorageManagerInstaller : Installer<DataStorageManager.Settings, DataStorageManagerInstaller>
    {
        private readonly DataStorageManager.Settings settings;

        public DataStorageManagerInstaller(DataStorageManager.Settings settings)
        {
            this.settings = settings;
        }

        public override void InstallBindings()
        {
            // Binding the interfaces lets the injection framework call Initialize and LateDispose
            // on the manager.
            Container.BindInterfacesAndSelfTo<DataStorageManager>()
                     .AsSingle()
                     .WithArguments(settings);
        }
    }
}
