using TalreLin.AccountServices.Utilities;
using TalreLin.School.Products;
using TalreLin.School.Storage;
using System;
using UnityEngine;
using VALROVIA.Persistence;

namespace TalreLin.School.App.Installers
{
    /// <summary>
    /// A class that cleans the data persistence depending on the current runtime version
    /// </summary>
    public class DataPersistenceCleaner
    {
        /// <summary>
        /// The current runtime version state with the major, minor and patch unity build application versions
        /// </summary>
        [Serializable]
        public class VersionState : IEquatable<VersionState>
        {
            public int Major;

            public bool Equals(VersionState other)
            {
                // Handle null
                if (other == null)
                {
                    return false;
                }

                // Handle same instance
                if (this == other)
                {
                    return true;
                }

                return Major == other.Major;
            }

            public override bool Equals(object obj)
            {
                // Handle null
                if (obj == null)
                {
                    return false;
                }

                // Handle same instance
                if (this == obj)
                {
                    return true;
                }

                // Handle different objects
                if (obj.GetType() != GetType())
                {
                    return false;
                }

                return Equals((VersionState)obj);
            }

            public override int GetHashCode()
            {
                return Major.GetHashCode();
            }
        }

        private IFullDataStorage storage;
        private Version runtimeVersion;
        private IProductInfo product;

        public const string storageKey = "DataPersistence.CurrentMajorVersion";


        /// <summary>
        /// Constructs a new <see cref="DataPersistenceCleaner"/> using the parameters specified
        /// </summary>
        /// <param name="storage">Contains the current key value stored of the current major version</param>
        /// <param name="buildVersion">The runtime app version that gets used to compare the stored version in storage</param>
        public DataPersistenceCleaner(IFullDataStorage storage, IProductInfo product, string buildVersion)
        {
            this.storage = storage;
            this.product = product;
            // System.Version throws on a null or badly formed string, for example "abc" or "1". It
            // needs at least major.minor, such as "3.1".
            runtimeVersion = new Version(buildVersion);
        }

        /// <summary>  
        /// Gets the current version state using the current runtime build version
        /// </summary>  
        public VersionState GetState()
        { 
            return new VersionState
            {
                Major = runtimeVersion.Major,
            };
        }

        /// <summary>
        /// PlayerPrefs are cleared only when asked. Besides the storage, the product's leftover
        /// files are always removed.
        /// </summary>
        private void DeleteAll(bool deletePlayerPrefs = false)
        {
            storage.DeleteAll();
            if (deletePlayerPrefs)
            {
                PlayerPrefs.DeleteAll();
            }

            // -- Delete all the files in the application product storage which are not part of the save 
            ProductFilesDataStorage.CleanProductStorage(product);
        }

        /// <summary>  
        /// Cleans all the data persistence and saves the current runtime version in the storage
        /// </summary>  
        public void CleanData()
        {
            DeleteAll();
            SaveDataVersion();
        }


        /// <summary>  
        /// Cleans the data persistence if it's from an obsolete version and saves the current runtime version in the storage
        /// </summary>  
        public void CleanObsoleteData()
        {
            // A saved major that is greater than or equal to the runtime major keeps the data, so
            // a downgrade never wipes it. A saved 2 against a runtime 3 wipes everything. When
            // there is no saved key, majorSaved stays -1 and nothing is deleted.
            int majorSaved = -1;
            if (TryGetSavedVersion(out majorSaved)
                && majorSaved >= runtimeVersion.Major)
            {
                Debug.Log($"---> {GetType().Name} current data persistence must NOT be cleaned");
            }
            else if (majorSaved != -1)
            {
                Debug.LogWarning($"---> {GetType().Name} current data persistence HAS been cleaned");
                DeleteAll(deletePlayerPrefs: true);
            }

            // The current major is written every time, so the next launch compares against it.
            SaveDataVersion();
        }

        /// <summary>  
        /// Saves the current runtime version in the storage
        /// </summary>  
        public void SaveDataVersion()
        {
            storage.Set(storageKey, GetState());
        }

        /// <summary>  
        /// Tries to get the major version saved in the storage and returns true if it had a saved version in it
        /// </summary>  
        public bool TryGetSavedVersion(out int version)
        {
            if (!storage.HasKey(storageKey))
            {
                version = -1;
                return false;
            }

            // An unreadable entry together with an unreadable legacy "AppVersion" entry is
            // reported as found with -1. CleanObsoleteData then skips the wipe.
            if (storage.Get<VersionState>(storageKey) == null)
            {
                if (storage.HasKey("AppVersion") && storage.Get<AccountServices.AppVersion.AppVersionManager.State>("AppVersion") == null)
                {
                    version = -1;
                    return true;
                }
            }

            if (storage.TryGetSafe<VersionState>(storageKey, out VersionState state))
            {
                version = state.Major;
            }
            else
            {
                // -- Unknown, no state
                version = runtimeVersion.Major;
            }
            return true;
        }
    }
}
