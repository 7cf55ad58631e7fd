/*
 * Ties one storage's registration in DataStorageManager to the lifetime of a dependency-injection
 * scope. During the Initialize phase it loads and adds the storage unless that object is already
 * registered. On LateDispose it removes the storage by its ToString() id, which saves any pending
 * change when the manager's rules allow it.
 */
using Zenject;
using VALROVIA.Persistence;

namespace TalreLin.AccountServices.Storage
{
    public class DataStorageManagerAdderAndRemover : IInitializable, ILateDisposable
    {
        private readonly DataStorageManager dataStorageManager;
        private readonly IFullDataStorage dataStorage;

        public DataStorageManagerAdderAndRemover(DataStorageManager dataStorageManager, IFullDataStorage dataStorage)
        {
            this.dataStorageManager = dataStorageManager;
            this.dataStorage = dataStorage;
        }

        /// <summary>
        /// Postpone the initialization of data to Initialize phase of zenject application.
        /// </summary>
        public void Initialize()
        {
            // The reference check avoids loading a storage that some other path already added
            // under any id.
            if (!dataStorageManager.Contains(dataStorage))
            {
                dataStorageManager.InitializeAndAdd(dataStorage, dataStorage.ToString());
            }
        }

        public void Dispose()
        {
            // Removal uses the same ToString() id used when adding, so Remove(string) finds the
            // entry added above.
            dataStorageManager.Remove(dataStorage.ToString());
        }

        public void LateDispose()
        {
            Dispose();
        }
    }
}
