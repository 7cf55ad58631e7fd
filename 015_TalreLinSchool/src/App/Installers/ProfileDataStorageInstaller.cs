/*
 * Builds the current profile's file-backed storage at the path derived from the profile and the
 * product name. It binds that one instance both unnamed and under id "Profile". It also registers
 * the helpers that add it to or remove it from the storage manager and that delete profile files
 * when a profile is removed.
 */
using TalreLin.AccountServices.Profiles.Storage;
using TalreLin.AccountServices.Storage;
using TalreLin.School.Products;
using TalreLin.School.Storage;
using Ralvania.Profiles;
using VALROVIA.Persistence;
using Zenject;

namespace TalreLin.School.App.Installers
{
    public class ProfileDataStorageInstaller : Installer<ProfileDataStorageInstaller>
    {
        [Inject] IProductInfo product;
        [Inject] IProfile profile;

        [Inject] ISerializor<string> serializer;

        public override void InstallBindings()
        {
            var filePath = ProfileStorageUtility.ProfileStoragePath(profile, product.Name);
            
            IObjectFileStorer storage = new ObjectFileStorer(serializer, filePath, false);
            FileBaseStorageWithId fileStorage = new FileBaseStorageWithId(storage, profile.Id);
            // Declared before it is assigned so the lambda can unsubscribe itself. The first
            // consistency check forces the profile model into a consistent state, and every later
            // check only runs CheckProfileModel.
            ConsistencyCheckCallback onFirstCheck = null;
            onFirstCheck = (source, s) =>
            {
                DataConsistencyUtility.ForceProfileModelConsistency(source, s);
                fileStorage.OnCheckConsistency -= onFirstCheck;
                fileStorage.OnCheckConsistency += DataConsistencyUtility.CheckProfileModel;
            };
            fileStorage.OnCheckConsistency += onFirstCheck;
            Container.Bind<IFullDataStorage>().FromInstance(fileStorage);
            Container.Bind<IFullDataStorage>().WithId("Profile").FromInstance(fileStorage);
            
            Container.BindInterfacesTo<DataStorageManagerAdderAndRemover>().AsSingle();
            Container.BindInterfacesTo<ProfileStorageRemover>().AsSingle();
        }
    }
}
