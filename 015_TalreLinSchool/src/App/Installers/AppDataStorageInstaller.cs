/*
 * Sets up the app-wide JSON-file storage in the Zenject container. InstallBindings builds one
 * FileBaseStorageWithId over an app.json file under persistentDataPath and the product name. It
 * attaches a consistency check and logs the file's current contents. Then it binds that single
 * instance as the default IFullDataStorage and IDataStorage, under the App id, and for each listed
 * consumer. The injected product info and serializer must already be set when InstallBindings
 * runs, because the path and the file storer are built from them.
 */
namespace TalreLin.School.App.Installers
{
    using System.IO;
    using AccountServices.Login;
    using AccountServices.Storage;
    using AccountServices.TeacherAccess;

    using TalreLin.Analytics.AmplitudeWeb;
    using TalreLin.School.Storage;

    using Ralvania.Profiles.Storage;

    using UnityEngine;
    using AccountServices.AppVersion;
    using AccountServices.AppVersion.UpdateNotifier;
    using Products;

    using global::Zenject;

    using VALROVIA.LoginAccess;
    using VALROVIA.Persistence;

    public class AppDataStorageInstaller : Installer<AppDataStorageInstaller>
    {
        /// <summary>
        /// Its Name becomes the folder that holds app.json.
        /// </summary>
        [Inject]
        IProductInfo product;

        /// <summary>
        /// String serializer handed to the file storer for reading and writing the JSON file.
        /// </summary>
        [Inject]
        private ISerializor<string> serializer;

        public override void InstallBindings()
        {
            // For example, with product name "School" this gives
            // persistentDataPath/School/app.json.
            string path = Path.Combine(Application.persistentDataPath, product.Name, "app.json");

            var fileStorer = new ObjectFileStorer(serializer, path, false);
            var dataStorage = new FileBaseStorageWithId(fileStorer, DataStorageScopes.APP);
            fileStorer.GetPath(true);

            // CheckAppModel runs whenever the storage raises OnCheckConsistency.
            dataStorage.OnCheckConsistency += DataConsistencyUtility.CheckAppModel;

            DebugDumpFile(path);

            // Binding without an id makes this instance the default for any IFullDataStorage
            // request in this container.
            Container.Bind<IFullDataStorage>().FromInstance(dataStorage);

            Container.Bind<IFullDataStorage>().WithId(DataStorageScopes.APP).FromInstance(dataStorage);
            Container.Bind<IDataStorage>().FromInstance(dataStorage);

            // FromResolve(APP) looks up the App-id binding above, so each listed consumer receives
            // that same instance.
            Container.Bind<IFullDataStorage>().FromResolve(DataStorageScopes.APP).WhenInjectedInto<DataStorageInitializer>();

            Container.Bind<IFullDataStorage>().FromResolve(DataStorageScopes.APP).WhenInjectedInto<UserTypeManager>();
            Container.Bind<IFullDataStorage>().FromResolve(DataStorageScopes.APP).WhenInjectedInto<ProfileManagerStorer>();

            Container.Bind<IFullDataStorage>().FromResolve(DataStorageScopes.APP).WhenInjectedInto<TeacherMode>();

            Container.Bind<IFullDataStorage>().FromResolve(DataStorageScopes.APP).WhenInjectedInto<AppUpdateNotifierViewController>();

            Container.Bind<IFullDataStorage>().FromResolve(DataStorageScopes.APP).WhenInjectedInto<AppVersionManager>();
            
            
            Container.Bind<IFullDataStorage>().FromResolve(DataStorageScopes.APP).WhenInjectedInto<LoginAccessController>();
            Container.Bind<IFullDataStorage>().FromResolve(DataStorageScopes.APP).WhenInjectedInto<LoginAccessControllerMultiplexer>();
            
            Container.Bind<IFullDataStorage>().FromResolve(DataStorageScopes.APP).WhenInjectedInto<AmplitudeWebUnsentEventStorer>();

            // BindInterfacesAndSelfTo exposes the initializer under each interface it implements
            // and under its own type; AsTransient makes a new instance on each resolve.
            Container.BindInterfacesAndSelfTo<DataStorageInitializer>().AsTransient();

            Container.Bind<ProductFilesDataStorage>().AsSingle();
        }


        /// <summary>
        /// Logs the file's text, or "empty" when no file exists. Any exception is logged and not
        /// rethrown, so the bindings still complete.
        /// </summary>
        private void DebugDumpFile(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    Debug.Log("Dumping " + path + ":");
                    var appStorageText = File.ReadAllText(path);
                    Log(appStorageText);
                }
                else
                {
                    Debug.Log("Dumping " + path + ": empty");
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("Couldn't dump file");
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// Logs text in chunks of at most 512 characters.
        /// </summary>
        void Log(string text)
        {
            // Returning early here guarantees the do-while below only ever sees text with at least
            // one character.
            if (string.IsNullOrEmpty(text))
            {
                Debug.Log("Empty of null text");
                return;
            }

            int splitLength = 512;
            int offset = 0;
            do
            {
                int length = splitLength;
                // Clips the final chunk. For example, 1100 characters gives chunks at offsets 0,
                // 512 and 1024 with lengths 512, 512 and 76.
                if (offset + length > text.Length)
                {
                    length = text.Length - offset;
                }
                Debug.Log(text.Substring(offset, length));
                offset += splitLength;
            }
            while (offset < text.Length);
        }
    }
}
