/*
 * Creates a JSON file-backed data storage under the application's persistent data path, binds it,
 * and loads it while installing. A missing directory or file only logs a warning. An
 * InvalidOperationException is logged as an error and installation continues. Any other
 * IOException is retried once after a five-second pause, and a second IOException fails the
 * installation.
 */
using System;
using System.IO;
using System.Threading;
using UnityEngine;
using VALROVIA.Persistence;
using Zenject;

namespace TalreLin.AccountServices.Installers
{
    [CreateAssetMenu(menuName = "TalreLin/Account Services/Create StorageScriptableInstaller", fileName = "StorageScriptableInstaller")]
    public class StorageScriptableInstaller : StandaloneScriptableInstaller<IFullDataStorage>
    {
        [SerializeField] 
        public string filePath;

        public override void InstallBindings()
        {
            // For example, filePath "data/save.json" resolves to persistentDataPath +
            // "/data/save.json".
            ObjectFileStorer storer = new ObjectFileStorer(new JsonUtilitySerializor(), Application.persistentDataPath + "/" + filePath, false);
            storer.GetPath(true);
            
            FileBaseDataStorage storage = new FileBaseDataStorage(storer);
            // The storage is bound before loading, so the binding exists even when loading fails.
            Container.BindInterfacesAndSelfTo<FileBaseDataStorage>().FromInstance(storage);
            
            try
            {
                storage.Load();
            }
            catch (DirectoryNotFoundException)
            {
                Debug.LogWarning($"dataStorage directory does not exist {storage}");
            }
            catch (FileNotFoundException)
            {
                Debug.LogWarning($"dataStorage file does not exist {storage}");
            }
            catch (InvalidOperationException exception)
            {
                Debug.LogError($"Could not load dataStorage {storage} \n {exception} \n Reset model.");
                Debug.LogException(exception);
            }
            catch (IOException exception)
            {
                // DirectoryNotFoundException and FileNotFoundException derive from IOException but
                // are caught above it, so only other IO errors reach this retry.
                Debug.LogError($"Could not load dataStorage {storage} \n {exception} \n Retry loading.");
                // Blocks the installing thread for 5000 ms before the second attempt.
                Thread.Sleep(5000);

                try
                {
                    storage.Load();
                }
                catch (IOException newException)
                {
                    Debug.LogError($"Could not load dataStorage {storage} \n {newException}");
                    // Only IOException is caught here; any other exception from the retry also
                    // propagates.
                    throw newException;
                }
            }
        }
    }
}
