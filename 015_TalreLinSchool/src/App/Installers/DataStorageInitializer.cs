/*
 * Runs once at container initialization to reconcile saved data with the running build's major
 * version through DataPersistenceCleaner. With cleanSave set, it wipes storage and product files
 * and records the current version. Otherwise it wipes, PlayerPrefs included, only when a recorded
 * major version is lower than the build's, for example saved 2 against build 3, and then records
 * the version.
 */
using TalreLin.School.Products;
using UnityEngine;
using VALROVIA.Persistence;
using Zenject;

namespace TalreLin.School.App.Installers
{
    /// <summary>
    /// A class that initializes the cleanliness of the data persistence storage at an application scope
    /// </summary>
    public class DataStorageInitializer : IInitializable
    {
        public class Settings
        {
            public bool cleanSave;
        }

        private readonly IFullDataStorage dataStorage;
        private readonly IProductInfo product;
        private readonly Settings settings;

        /// <summary>
        /// Constructs a new <see cref="DataStorageInitializer"/>
        /// </summary>
        public DataStorageInitializer(IFullDataStorage dataStorage, IProductInfo product, Settings settings = null)
        {
            this.dataStorage = dataStorage;
            this.product = product;
            // With no Settings bound, it defaults to keeping saves.
            this.settings = settings ?? new Settings { cleanSave = false };
        }

        public void Initialize()
        {
            DataPersistenceCleaner dataPersistenceCleaner = new DataPersistenceCleaner(dataStorage, product, BuildEnv.instance.GetBuildVersion());
            if (settings.cleanSave)
            {
                UnityEngine.Debug.LogFormat("Clear Product {0} Save", product.Name);
                dataPersistenceCleaner.CleanData();
            }
            else
            {
                dataPersistenceCleaner.CleanObsoleteData();
            }
        }
    }
}
