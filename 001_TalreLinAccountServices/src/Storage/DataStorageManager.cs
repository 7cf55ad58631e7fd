/*
 * Tracks a set of persistent data storages by string id and saves those that have changed.
 * Initialize subscribes to scene load and unload events and to application pause, focus and quit
 * events. It then loads and registers every injected storage under its ToString() value. Each
 * storage's change event marks its entry dirty. PersistChanges saves every dirty, enabled entry
 * and clears its flag. The settings choose which events trigger a save. LateDispose unsubscribes
 * from everything, runs a final save, and then forgets all entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLin.AccountServices.Utilities.Quit;
using TalreLin.SceneFieldUtility;
using UnityEngine;
using UnityEngine.SceneManagement;
using UniRx;
using VALROVIA.Persistence;
using Zenject;

namespace TalreLin.AccountServices.Storage
{
    public class DataStorageManager : IInitializable, ILateDisposable, IDataStorageManager
    {
        /// <summary>
        /// Each flag or scene list switches one save trigger on or off; the debug flag only turns
        /// on logging.
        /// </summary>
        [Serializable]
        public class Settings
        {
            public bool debug = false;

            // Given scenes will trigger storage save when unloaded
            public List<SceneField> persistOnUnloadedScenes = new List<SceneField>();

            // Given scenes will trigger storage save when loaded
            public List<SceneField> persistOnLoadedScenes = new List<SceneField>();

            // Application losses focus eg. Player plays another game
            public bool persistOnFocusLost = true;

            // Application is paused eg. sent to background
            public bool persistOnPause = true;

            // Application exit triggers a save
            public bool persistOnQuit = true;

            // When Remove-method is called, save the removed storage if it has changed
            public bool persistOnRemoval = true;
        }

        public event Action<string, IFullDataStorage> onDataModelChanged;
        public event Action<string, IFullDataStorage> onDataModelPersisted;

        private readonly Settings settings;
        private readonly IEnumerable<IFullDataStorage> storages;

        /// <summary>
        /// Keyed by the id given to Add. The same storage object may be found by reference in
        /// Contains and OnDataModelChanged.
        /// </summary>
        private readonly Dictionary<string, DataStorageState> storageStateMap = new Dictionary<string, DataStorageState>();
        private readonly CompositeDisposable subscriptions = new CompositeDisposable();

        private class DataStorageState
        {
            public string id;

            /// <summary>
            /// Set by the storage's change event and by SetDirty; cleared only after a successful
            /// Save.
            /// </summary>
            public bool changed;

            public IFullDataStorage storage;

            /// <summary>
            /// A disabled entry is still marked dirty on change, but every save path skips it until
            /// it is enabled again.
            /// </summary>
            public bool enabled = true;
        }

        public DataStorageManager(Settings settings,
                                  IEnumerable<IFullDataStorage> storages)
        {
            this.settings = settings;
            this.storages = storages;
        }

        private void DebugLog(string message)
        {
            if (settings.debug)
            {
                Debug.Log(GetType().Name + ": " + message);
            }
        }

        private void DebugLogFormat(string message, params object[] args)
        {
            if (settings.debug)
            {
                Debug.LogFormat(GetType().Name + ": " + message, args);
            }
        }

        #region Initialization

        public void Initialize()
        {
            DebugLog("Initialize");

            // Scene events are static, so LateDispose must remove these handlers, or they keep
            // this instance alive and keep calling it.
            SceneManager.sceneUnloaded += OnSceneUnloaded;
            SceneManager.sceneLoaded += OnSceneLoaded;

            // Application
            Observable.EveryApplicationPause()
                      .Subscribe(OnPause)
                      .AddTo(subscriptions);

            Observable.EveryApplicationFocus()
                      .Subscribe(OnApplicationFocus)
                      .AddTo(subscriptions);

            Observable.OnceApplicationQuit()
                      .Subscribe(OnApplicationQuit)
                      .AddTo(subscriptions);

            // ToString() is the id here, so Remove(IFullDataStorage) can find these storages again
            // by the same key.
            foreach (IFullDataStorage storage in storages)
            {
                InitializeAndAdd(storage, storage.ToString());
            }
        }

        // Backup save for modified storage files (To prevent data loss)
        public void LateDispose()
        {
            DebugLog("LateDispose");

            SceneManager.sceneUnloaded -= OnSceneUnloaded;
            SceneManager.sceneLoaded -= OnSceneLoaded;

            // Unsubscribing first stops further pause, focus or quit callbacks. The final save
            // must run before Clear, because Clear drops every entry along with its dirty flag.
            subscriptions.Dispose();
            PersistChanges();
            storageStateMap.Clear();
        }

        #endregion

        #region SceneManager Events

        private void OnSceneUnloaded(Scene scene)
        {
            // All() is true for an empty list, so an empty setting never triggers a save. With the
            // list ["Menu"], unloading "Game" returns here, while unloading "Menu" saves.
            if (settings.persistOnUnloadedScenes.All(unloadScene => unloadScene.SceneName != scene.name))
            {
                return;
            }
            DebugLog("OnSceneUnloaded: " + scene.name);
            PersistChanges();
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (settings.persistOnLoadedScenes.All(loadedScene => loadedScene.SceneName != scene.name))
            {
                return;
            }
            DebugLog("OnSceneLoaded: " + scene.name);
            PersistChanges();
        }

        #endregion

        /// <summary>
        /// Add new storage saving manager and initialize json data inside it.
        /// NOTE: Dispose also removes given storage. Use only when you are absolutely sure that it
        /// should be removed on dispose.
        /// </summary>
        /// <param name="id"> "The name of mapping. EquipmentModel, UserDataModel etc... </param>
        public void InitializeAndAdd(IFullDataStorage dataStorage, string id)
        {
            Add(dataStorage, id, initialize: true);
        }

        /// <summary>
        /// Add new storage saving manager.
        /// NOTE: Dispose also removes given storage. Use only when you are absolutely sure that it
        /// should be removed on dispose.
        /// </summary>
        public void Add(IFullDataStorage storage, string id, bool initialize = false)
        {
            // A duplicate id is ignored silently. The existing entry stays, and the new storage is
            // neither loaded nor subscribed.
            if (!storageStateMap.ContainsKey(id))
            {
                if (initialize)
                {
                    // Loading happens before the entry is added and the change handler attached.
                    // Any change event raised during Load is not seen. If Load ends in a rethrown
                    // exception, the storage is never registered.
                    Initialize(storage);
                }
                storageStateMap.Add(id, new DataStorageState
                {
                    id = id,
                    storage = storage
                });
                storage.OnDataChanged += OnDataModelChanged;
            }
        }

        /// <summary>
        /// The handler order matters: FileNotFoundException and DirectoryNotFoundException derive
        /// from IOException, so their clauses must come before the IOException clause. A missing
        /// file or directory only logs a warning, and the storage keeps whatever state Load left.
        /// </summary>
        private void Initialize(IFullDataStorage dataStorage)
        {
            try
            {
                dataStorage.Load();
            }
            catch (System.IO.DirectoryNotFoundException)
            {
                Debug.LogWarning(string.Format("{0}: dataStorage directory does not exist {1}", nameof(DataStorageManager), dataStorage));
            }
            catch (System.IO.FileNotFoundException)
            {
                Debug.LogWarning(string.Format("{0}: dataStorage file does not exist {1}", nameof(DataStorageManager), dataStorage));
            }
            catch (Exception exception) when (exception is InvalidOperationException || exception is ArgumentException)
            {
                // The exception is logged but not rethrown, so the storage is still added
                // afterwards.
                Debug.LogError(string.Format("{0}: Could not load dataStorage {1} \n {2} \n Reset model.", nameof(DataStorageManager), dataStorage, exception));
                Debug.LogException(exception);
            }
            catch (System.IO.IOException exception)
            {
                Debug.LogError(string.Format("{0}: Could not load dataStorage {1} \n {2} \n Retry loading.", nameof(DataStorageManager), dataStorage, exception));
                // Blocks the calling thread for five seconds, then retries Load once. A second
                // IOException is rethrown. Any other exception from the retry escapes unwrapped,
                // because sibling catch clauses do not handle exceptions thrown inside a catch.
                System.Threading.Thread.Sleep(5000);
                try
                {
                    dataStorage.Load();
                }
                catch (System.IO.IOException e)
                {
                    Debug.LogError(string.Format("{0}: Could not load dataStorage {1}\n {2}", nameof(DataStorageManager), dataStorage, e));
                    throw e;
                }
            }
            catch (Exception exception)
            {
                InvalidOperationException exceptionToLog = new InvalidOperationException(
                    string.Format("Unexpected storage initialization exception: {0}\nForce quit application\n{1}", dataStorage, exception.Message), exception);
                Debug.LogException(exceptionToLog);
                // Quit is requested before the wrapped exception is thrown, so the caller's Add
                // does not register the storage.
                AppQuitUtility.Quit();
                throw exceptionToLog;
            }
        }

        public void Remove(IFullDataStorage dataStorage)
        {
            // Looks up by ToString(). A storage added under any other id is not found here and
            // stays registered.
            string id = dataStorage.ToString();
            if (storageStateMap.TryGetValue(id, out DataStorageState state))
            {
                DebugLog($"Removing storage {dataStorage}, changed {state.changed}, persist on removal {settings.persistOnRemoval}");
                // A pending change is saved only when the entry is dirty, enabled, and
                // persistOnRemoval is on. Otherwise unsaved changes are dropped with the entry.
                if (state.changed && state.enabled && settings.persistOnRemoval)
                {
                    PersistChanges(state);
                }

                dataStorage.OnDataChanged -= OnDataModelChanged;
                storageStateMap.Remove(id);
            }
        }

        public void Remove(string id)
        {
            if (!storageStateMap.TryGetValue(id, out DataStorageState state))
            {
                return;
            }
            DebugLog($"Removing storage {state.storage}, changed {state.changed}, persist on removal {settings.persistOnRemoval}");
            if (state.changed && state.enabled && settings.persistOnRemoval)
            {
                PersistChanges(state);
            }

            state.storage.OnDataChanged -= OnDataModelChanged;
            storageStateMap.Remove(id);
        }

        public bool Contains(IFullDataStorage dataStorage)
        {
            // Matches by reference with a linear scan, so it finds a storage whatever id it was
            // added under.
            return storageStateMap.Any(pair => pair.Value.storage == dataStorage);
        }

        public bool Contains(string id)
        {
            return storageStateMap.TryGetValue(id, out DataStorageState state);
        }

        public IFullDataStorage Get(string id)
        {
            // Returns null for an unknown id.
            return storageStateMap.TryGetValue(id, out DataStorageState state) ? state.storage : null;
        }

        public void Clear(string id)
        {
            if (storageStateMap.TryGetValue(id, out DataStorageState state))
            {
                // Only asks the storage to delete its data. The entry, its dirty flag and its
                // enabled flag are left as they are here.
                state.storage.DeleteAll();
            }
        }

        /// <summary>
        /// Unknown ids are ignored, as in SetEnabled.
        /// </summary>
        public void SetDirty(string id, bool changed)
        {
            if (storageStateMap.TryGetValue(id, out DataStorageState state))
            {
                state.changed = changed;
            }
        }

        public bool IsDirty(string id)
        {
            return storageStateMap.TryGetValue(id, out DataStorageState state) && state.changed;
        }

        public void SetEnabled(string id, bool enabled)
        {
            if (storageStateMap.TryGetValue(id, out DataStorageState state))
            {
                state.enabled = enabled;
            }
        }

        private void OnDataModelChanged(IFullDataStorage dataStorage)
        {
            DebugLog($"Storage Changed {dataStorage})");
            // The registered entry is found by reference, whatever id it was added under.
            DataStorageState state = storageStateMap.Values.FirstOrDefault(s => s.storage == dataStorage);
            if (state != null)
            {
                // The flag is set before the event, so a handler calling IsDirty(state.id) sees
                // true.
                state.changed = true;
                onDataModelChanged?.Invoke(state.id, dataStorage);
            }
        }

        // Application events

        private void OnApplicationFocus(bool hasFocus)
        {
            DebugLogFormat("{0} {1} {2}", nameof(OnApplicationFocus), nameof(hasFocus), hasFocus);
            // Only losing focus saves; gaining focus does nothing.
            if (!hasFocus && settings.persistOnFocusLost)
            {
                PersistChanges();
            }
        }

        private void OnPause(bool paused)
        {
            DebugLogFormat("{0} {1} {2}", nameof(OnPause), nameof(paused), paused);
            if (paused && settings.persistOnPause)
            {
                PersistChanges();
            }
        }

        private void OnApplicationQuit(Unit unit)
        {
            DebugLog("OnApplicationQuit");
            if (settings.persistOnQuit)
            {
                PersistChanges();
            }
        }

        /// <summary>
        /// The loop enumerates the dictionary. A handler of onDataModelPersisted must not add or
        /// remove storages during this call, or the enumeration throws.
        /// </summary>
        public void PersistChanges()
        {
            DebugLog("PersistChanges: " + storageStateMap.Count.ToString() + " storages");
            foreach (KeyValuePair<string, DataStorageState> pair in storageStateMap)
            {
                DataStorageState dataStorageState = pair.Value;
                if (dataStorageState.changed && dataStorageState.enabled)
                {
                    PersistChanges(dataStorageState);
                }
            }
        }

        private void PersistChanges(DataStorageState dataStorageState)
        {
            DebugLog(string.Format("{0} in dirty storage {1}", nameof(PersistChanges), dataStorageState.storage));
            try
            {
                dataStorageState.storage.Save();
                // The flag is cleared only after Save returns. If Save throws, the entry stays
                // dirty and the next PersistChanges tries again. An exception from a persisted
                // handler is also caught below, after the flag is already cleared.
                dataStorageState.changed = false;
                onDataModelPersisted?.Invoke(dataStorageState.id, dataStorageState.storage);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
