/*
 * Keeps a key-value model in memory and persists it as a whole through an IObjectFileStorer: Load
 * replaces the model and Save writes it. Set, SetString and the deletions change the model, record
 * unsaved sets in nonPersistedModelSets, and raise OnDataChanged. Strings are stored inside
 * StringWrapper objects. When a typed Get fails its cast, Reload re-reads the value from the file.
 * It also refreshes the model's values from the file, except for keys set since the last Save,
 * which keep their newer values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace VALROVIA.Persistence
{
    /// <summary>
    /// Raised after a save, carrying whatever content the storer passes to its callback.
    /// </summary>
    public delegate void FullDataStorageContentEvent(IFullDataStorage source, object content);
    public delegate void ConsistencyCheckCallback(object source, string where);
    public class FileBaseDataStorage : IFullDataStorage
    {
        public event FullDataStorageEvent OnDataChanged;

        public event FullDataStorageContentEvent OnDataSaved;
        public event ConsistencyCheckCallback OnCheckConsistency;

        [Serializable]
        public abstract class Wrapper<T>
        {
            public T wrapped;
            protected Wrapper(T wrapped)
            {
                this.wrapped = wrapped;
            }
        }

        [Serializable]
        public class StringWrapper : Wrapper<string>
        {
            public StringWrapper(string wrapped) : base(wrapped)
            {
            }
        }
        /// <summary>
        /// Number of retries after the first Reload, so a failing cast reads the file at most
        /// twice. Trace: Reload(1) fails and calls Reload(0), which fails and rethrows.
        /// </summary>
        private const int maxReloadTries = 1;

        private readonly IObjectFileStorer ofs;
        public FileBaseDataStorage(IObjectFileStorer ofs)
        {
            this.ofs = ofs;
        }

        private DataPersistenceObjectModel model = new DataPersistenceObjectModel();

        /// <summary>
        /// This dictionary contains all the keys changed using either Set or SetString.
        /// Reload will first save in memory the data here and push all unscathed keys into model;
        /// </summary>
        private readonly Dictionary<string, object> nonPersistedModelSets = new Dictionary<string, object>();

        public void DeleteAll()
        {
            // Also drops unsaved sets, so a later Reload cannot bring them back.
            model.GetData().Clear();
            nonPersistedModelSets.Clear();
            NotifyModelChanged();
        }

        public void DeleteKey(string _key)
        {
            model.GetData().Remove(_key);
            nonPersistedModelSets.Remove(_key);
            NotifyModelChanged();
        }

        public T Get<T>(string key)
        {
            if (model == null) throw new NullReferenceException("BugFix: null model");
            Dictionary<string, object> data = model.GetData();
            if (data == null) throw new NullReferenceException("BugFix: null model data");

            try
            {
                // A missing key throws KeyNotFoundException, which is not caught here; only a
                // wrong type leads to Reload.
                return (T)data[key];
            }
            catch (InvalidCastException ice)
            {
                Type foundType = null;
                if (data[key] != null) foundType = data[key].GetType();
                Debug.LogException(new Exception($"Failed casting data fetching: key:{key} TargetType:{typeof(T)} FoundType:{foundType}", ice));
                Debug.LogError($"Force reload attempting to recover...");
                return Reload<T>(key, maxReloadTries);
            }
        }

        public object Get(string key)
        {
            return model.GetData()[key];
        }

        public List<string> GetAllKeys()
        {
            return model.GetData().Keys.ToList();
        }

        public string GetString(string _key, string _defaultValue = "")
        {
            if (HasKey(_key))
            {
                // A value of another type under this key fails the cast and goes through Reload. A
                // stored null casts without error and returns the default.
                var sw = Get<StringWrapper>(_key);
                if (sw == null) return _defaultValue;
                else return sw.wrapped;
            }
            else
            {
                return _defaultValue;
            }
        }

        public bool HasKey(string _key)
        {
            return model.GetData().ContainsKey(_key);
        }

        public void Set(string key, object value)
        {
            model.GetData()[key] = value;
            // Recording the value here lets Reload keep it over the file's value until the next
            // Save.
            nonPersistedModelSets[key] = value;
            NotifyModelChanged();
        }

        public void SetString(string key, string value)
        {
            // The wrapper stores the string as an object with a public 'wrapped' field;
            // MemoryDataStorage.GetString reads the same shape.
            Set(key, new StringWrapper(value));
        }

        public void Load()
        {
            // The loaded model replaces the current one wholesale. With ObjectFileStorer, a
            // missing or empty file makes this call throw.
            model = ofs.LoadObject<DataPersistenceObjectModel>();
            if (model == null) throw new NullReferenceException("BugFix: null model");
            // The discarded call forces any pending rebuild of the map before the consistency
            // check looks at it.
            _ = model.GetData();
            OnCheckConsistency?.Invoke(model,"Post Load");
        }

        /// <summary>
        /// We need to reload because json editor info can be lost on reserialize
        /// so we need to unwrap the current, but keep references to the new
        /// we must be conscious that the model have been written since, and do not overrite those again
        /// </summary>
        private T Reload<T>(string key, int remainingRetries)
        {
            DataPersistenceObjectModel unserMode = ofs.LoadObject<DataPersistenceObjectModel>();
            try
            {
                Dictionary<string, object> unserData = unserMode.GetData();
                Dictionary<string, object> currentData = model.GetData();
                // The cast comes before the merge, so a failed cast leaves the current model
                // untouched.
                T targetCase = (T)unserData[key];
                foreach (var kv in unserData)
                {
                    if (currentData.ContainsKey(kv.Key))
                    {
                        // Keys found in the file but not in the model are not added. Keys set
                        // since the last Save keep their in-memory value.
                        currentData[kv.Key] = nonPersistedModelSets.ContainsKey(kv.Key) ? nonPersistedModelSets[kv.Key] : unserData[kv.Key];
                    }
                }
                // Returns the file's value for this key, even when nonPersistedModelSets holds
                // another one.
                return targetCase;
            } catch (InvalidCastException ice)
            {
                if (remainingRetries == 0) throw;
                Debug.LogError($"RemainingRetries: {remainingRetries}");
                Debug.LogException(ice);
                return Reload<T>(key, remainingRetries = remainingRetries - 1);
            }
        }

        public void Save()
        {
            OnCheckConsistency?.Invoke(model, "Pre Save");

            // ObjectFileStorer calls the content callback only when streaming is off.
            if (OnDataSaved != null) ofs.SaveObject(model, (content) => { OnDataSaved?.Invoke(this, content); });
            else ofs.SaveObject<DataPersistenceObjectModel>(model);
            // Cleared after the write, so later Reloads take the file's values.
            nonPersistedModelSets.Clear();
        }

        private void NotifyModelChanged()
        {
            OnDataChanged?.Invoke(this);
        }

        public override string ToString()
        {
            return "FileBaseDataStorage: " + ofs?.ToString();
        }
    }
}
