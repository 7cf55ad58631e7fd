/*
 * Manages data storages keyed by a string id. It can enable them, mark them dirty and persist
 * changes. It raises events carrying the id and storage when a model changes and when it is
 * persisted.
 */
using System;
using VALROVIA.Persistence;

namespace TalreLin.AccountServices.Storage
{
    public interface IDataStorageManager
    {
        event Action<string, IFullDataStorage> onDataModelChanged;
        event Action<string, IFullDataStorage> onDataModelPersisted;
        void SetEnabled(string id, bool enabled);
        void SetDirty(string id, bool dirty);
        void PersistChanges();
        IFullDataStorage Get(string id);
    }
}
