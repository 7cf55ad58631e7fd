/*
 * Lets assets refer to a data storage manager that is injected at runtime. The ScriptableObject
 * forwards SetEnabled, SetDirty, PersistChanges and Get to the current implementation. It relays
 * the implementation's changed and persisted events through its own events. Until an
 * implementation is set, or after null is set, the calls do nothing and Get returns null.
 */
using System;
using UnityEngine;
using VALROVIA.Persistence;
using Zenject;

namespace TalreLin.AccountServices.Storage
{
    [CreateAssetMenu(menuName = "TalreLin/Account Services/Storage/Create DataStorageManagerScriptableProxy", fileName = "DataStorageManagerScriptableProxy")]
    public class DataStorageManagerScriptableProxy : ScriptableObject, IDataStorageManager, IDisposable
    {
        private IDataStorageManager implementation;

        [Inject]
        public IDataStorageManager Implementation
        {
            get => implementation;
            set
            {
                // Unhooks from the previous implementation before replacing it, so events are
                // never relayed twice or from a stale manager.
                Dispose();
                implementation = value;
                if (implementation == null)
                {
                    return;
                }

                implementation.onDataModelPersisted += OnDataModelPersisted;
                implementation.onDataModelChanged += OnDataModelChanged;
            }
        }

        private void OnDataModelChanged(string id, IFullDataStorage storage)
        {
            onDataModelChanged?.Invoke(id, storage);
        }

        private void OnDataModelPersisted(string id, IFullDataStorage storage)
        {
            onDataModelPersisted?.Invoke(id, storage);
        }

        public void SetEnabled(string id, bool enabled)
        {
            Implementation?.SetEnabled(id, enabled);
        }

        public void SetDirty(string id, bool dirty)
        {
            Implementation?.SetDirty(id, dirty);
        }

        public void PersistChanges()
        {
            Implementation?.PersistChanges();
        }

        public IFullDataStorage Get(string id)
        {
            return Implementation?.Get(id);
        }

        public event Action<string, IFullDataStorage> onDataModelChanged;
        public event Action<string, IFullDataStorage> onDataModelPersisted;

        /// <summary>
        /// Only detaches the event relays. The implementation reference is kept, so the forwarding
        /// methods still reach it afterwards.
        /// </summary>
        public void Dispose()
        {
            if (implementation == null)
            {
                return;
            }

            implementation.onDataModelPersisted -= OnDataModelPersisted;
            implementation.onDataModelChanged -= OnDataModelChanged;
        }
    }
}
